using App.DriverLicensing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelmeVel.DLIDLib.UnitNormalization
{
  /// <summary>Normalized weight</summary>
  public struct Weight
    : IEquatable<Weight>
  {
    /// <summary>An empty weight.</summary>
    public static readonly Weight Empty;
    /// <summary>An invalid/unknown weight.</summary>
    public static readonly Weight Invalid;

    /// <summary>
    /// Kilograms per pound. The struct always stores kilograms and divides by this only when it
    /// reports pounds.
    /// </summary>
    private const double kgConversion = 0.45359237;

    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private double weight;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private ValueType valueType;

    #region static constructors

    internal Weight(WeightRange weightRange)
      : this()
    {
      // Range-based weights store the band midpoint in kilograms, e.g. (60 + 70) / 2 = 65.0.
      // Math.Round rounds halves to even, and each midpoint still rounds back into its own band:
      // 38.5 -> 38, 93.5 -> 94.
      valueType = ValueType.Range;
      switch (weightRange)
      {
        case WeightRange.From0to31kg_0to70lbs:
          weight = ((0) + 31) / 2.0;
          break;
        case WeightRange.From32to45kg_71to100lbs:
          weight = ((32) + 45) / 2.0;
          break;
        case WeightRange.From46to59kg_101to130lbs:
          weight = ((46) + 59) / 2.0;
          break;
        case WeightRange.From60to70kg_131to160lbs:
          weight = ((60) + 70) / 2.0;
          break;
        case WeightRange.From71to86kg_161to190lbs:
          weight = ((71) + 86) / 2.0;
          break;
        case WeightRange.From87to100kg_191to220lbs:
          weight = ((87) + 100) / 2.0;
          break;
        case WeightRange.From101to113kg_221to250lbs:
          weight = ((101) + 113) / 2.0;
          break;
        case WeightRange.From114to127kg_251to280lbs:
          weight = ((114) + 127) / 2.0;
          break;
        case WeightRange.From128to145kg_281to320lbs:
          weight = ((128) + 145) / 2.0;
          break;
        case WeightRange.From146kgandup_321lbsandup:
          // The open-ended top band uses 161 as its upper bound, giving 153.5, which Range maps
          // back to From146kgandup_321lbsandup.
          weight = ((146) + 161) / 2.0;
          break;
        // WeightRange.Invalid and any undefined value throw.
        default:
          throw new ArgumentException(Resources.Weight__Unknown_Weight_Range___ + weightRange.ToString());
      }
    }

    /// <summary>Weight constructor.</summary>
    /// <param name="weight">Weight string, in pounds, kilograms with KG/LB appended, or as an arbitrary number (with alternate units).</param>
    /// <param name="units">Source units (ignored if <paramref name="weight">weight</paramref> has KG/LB appended).</param>
    internal Weight(string weight, Mode units = Mode.Unspecified)
      : this()
    {
      // A numeric string needs explicit units: "150" with Mode.lb stores 150 * 0.45359237 = 68.04
      // kg, and Mode.Unspecified throws. A null or empty string matches neither branch and leaves
      // 0 kg, which equals Empty because Equals ignores ValueType.
      valueType = ValueType.Exact;
      //First check if the weight indicates unit designations
      if (Versioned.IsNumeric(weight))
      {
        //Check if the units are specified.
        var w = double.Parse(weight, Defaults.Culture);
        switch (units)
        {
          case Mode.kg://Parameter serves as input adjustment for non-canonical inputs.
            this.weight = w;
            break;
          case Mode.lb:
            //Normalize units if units are not kg
            this.weight = w * UnitNormalization.Weight.kgConversion;
            return;
          case Mode.Unspecified:
            throw new ArgumentException(Resources.AAMVA_Units_are_required_to_a);
          //Otherwise, we're using an old value type to normalize
          default:
            throw new ArgumentException(Resources.old_Weight_check___ + units.ToString());
        }
      }
      else
      {
        //rely w/o any units are a non-normalized string value.
        if (!string.IsNullOrEmpty(weight))
        {
          //Weight may be annotated with units
          weight = weight.ToUpper(Defaults.Culture);
          //check canonical first.
          if (weight.EndsWith("KG", StringComparison.Ordinal) || weight.EndsWith("KGS", StringComparison.Ordinal))
          {
            //Note that weight may be annotated with units
            switch (units)
            {
              case Mode.Unspecified:
              case Mode.lb: //Let the unit override the string, what ever...
                // TrimEnd strips any trailing run of K, G, S and spaces, so "80 KGS" parses as 80.
                // Mode.lb overrides the suffix and converts the number as pounds.
                double w = double.Parse(weight.TrimEnd('K', 'G', 'S', ' '), Defaults.Culture);
                this.weight = units == Mode.lb ? w * UnitNormalization.Weight.kgConversion : w;
                break;
              default:
                throw new ArgumentException(Resources.Weight__This_should_never_have + units.ToString());
            }
            return;
          }
          if (weight.EndsWith("LB", StringComparison.Ordinal))
          {
            //Note the weight may be annotated
            switch (units)
            {
              case Mode.Unspecified:
              case Mode.kg: //override units
                // "176LB" stores 176 * 0.45359237 = 79.83 kg. Mode.kg overrides the suffix and
                // stores 176 unchanged.
                var w = double.Parse(weight.TrimEnd('L', 'B', ' '), Defaults.Culture);
                this.weight = units == Mode.kg ? w : w * UnitNormalization.Weight.kgConversion;
                break;
              default:
                throw new ArgumentException(Resources.Weight__Old_LB_Check_Code___ + units.ToString());
            }
            return;
          }
          //If we got here, we don't have a clue what we're looking at - blow left.
          throw new ArgumentException(Resources.Weight__Unknown_Weight_Uni + weight);
        }
      }
    }
    /// <summary>
    /// Leaves ValueType at its default and is used only for the NaN Invalid sentinel.
    /// </summary>
    private Weight(double weight)
      : this()
    {
      this.weight = weight;
    }

    static Weight()
    {
      // Empty stays default(Weight), i.e. 0 kg, so the two sentinels differ only in the stored
      // value.
      Invalid = new Weight(double.NaN);
    }

    #endregion


    #region properties

    /// <summary>Returns the weight as a UNITNormalization.WeightRange enum.</summary>
    public WeightRange Range
    {
      get
      {
        WeightRange result = default(WeightRange);
        int Weight;

        // This must come before KilogramsRounded, whose checked cast throws OverflowException for
        // NaN.
        if (double.IsNaN(this.weight))
          return WeightRange.Invalid;
        // The weight is rounded before the bands are tested, so 70.4 kg maps to From60to70 and
        // 70.6 kg to From71to86.
        Weight = this.KilogramsRounded;
        if (Weight >= 0 && Weight <= 31)
        {
          result = WeightRange.From0to31kg_0to70lbs;
        }
        else if (Weight >= 32 && Weight <= 45)
        {
          result = WeightRange.From32to45kg_71to100lbs;
        }
        else if (Weight >= 46 && Weight <= 59)
        {
          result = WeightRange.From46to59kg_101to130lbs;
        }
        else if (Weight >= 60 && Weight <= 70)
        {
          result = WeightRange.From60to70kg_131to160lbs;
        }
        else if (Weight >= 71 && Weight <= 86)
        {
          result = WeightRange.From71to86kg_161to190lbs;
        }
        else if (Weight >= 87 && Weight <= 100)
        {
          result = WeightRange.From87to100kg_191to220lbs;
        }
        else if (Weight >= 101 && Weight <= 113)
        {
          result = WeightRange.From101to113kg_221to250lbs;
        }
        else if (Weight >= 114 && Weight <= 127)
        {
          result = WeightRange.From114to127kg_251to280lbs;
        }
        else if (Weight >= 128 && Weight <= 145)
        {
          result = WeightRange.From128to145kg_281to320lbs;
        }
        else if (Weight >= 146 && Weight <= 999)
        {
          result = WeightRange.From146kgandup_321lbsandup;
        }
        else
        {
          result = WeightRange.Invalid;
        }
        return result;
      }
    }

    /// <summary>The weight in lbs.</summary>
    public int Lbs
    {
      get
      {
        // Converts back to pounds, e.g. 68.04 / 0.45359237 = 150. Throws OverflowException for
        // Invalid (NaN).
        return checked((int)Math.Round(this.weight / UnitNormalization.Weight.kgConversion));
      }
    }

    /// <summary>The weight in KG.</summary>
    public int KilogramsRounded
    {
      get
      {
        return checked((int)Math.Round(this.weight));
      }
    }

    /// <summary>The method of obtaining the weight data</summary>
    public ValueType ValueType
    {
      get
      {
        return this.valueType;
      }
    }
    #endregion
    #region class methods

    /// <summary>Returns a unique hashcode for the structure.</summary>
    public override int GetHashCode()
    {
      int result = default(int);
      int hashCode = 0;

      // Only the stored kilograms are hashed, matching Equals, which also ignores ValueType.
      hashCode ^= this.weight.GetHashCode();
      result = hashCode;
      return result;
    }

    /// <summary>Tests if this object is 'equal' to that supplied.</summary>
    /// <param name="obj">The other weight object to test equality against.</param>
    /// <returns><c>True</c> is there's a strong equality relationship (not best match, but full equality); <c>False</c> is not.</returns>
    public override Boolean Equals(object obj)
    {
      Boolean result = default(Boolean);

      if (obj is Weight && this.Equals((Weight)obj))
        result = true;
      else
        result = false;
      return result;

    }

    /// <summary>Tests if two weight structures are equal.</summary>
    /// <param name="other">The other weight object to test equality against.</param>
    /// <returns><c>True</c> is there's a strong equality relationship (not best match, but full equality); <c>False</c> is not.</returns>
    public Boolean Equals(Weight other)
    {
      Boolean result = default(Boolean);

      // NaN never compares equal under IEEE rules, so this explicit test is what makes Invalid ==
      // Invalid true for callers such as Validator.
      if (double.IsNaN(this.weight) & double.IsNaN(other.weight))
      {
        result = true;
      }
      else
      {
        // The comparison is exact, with no tolerance. A range midpoint and an exact weight are
        // equal only when the doubles are identical.
        result = this.weight == other.weight;
      }
      return result;
    }

    /// <summary>Tests if two weight structures are equal.</summary>
    /// <param name="x">First weight object.</param>
    /// <param name="y">Second weight object,</param>
    /// <returns><c>True</c> is there's a strong equality relationship (not best match, but full equality); <c>False</c> is not.</returns>
    public static Boolean operator ==(Weight x, Weight y)
    {
      Boolean result = default(Boolean);

      result = x.Equals(y);
      return result;
    }

    /// <summary>Tests if two weight structures are unequal.</summary>
    /// <param name="x">First weight object.</param>
    /// <param name="y">Second weight object,</param>
    /// <returns><c>True</c> is there's not a strong equality relationship (not best match, but full equality); <c>False</c> is not.</returns>
    public static Boolean operator !=(Weight x, Weight y)
    {
      Boolean result = default(Boolean);

      result = !x.Equals(y);
      return result;
    }

    /// <summary>Formats the weight for output.</summary>
    public override string ToString()
    {
      string result = default(string);

      // The NaN test must come first because Lbs and KilogramsRounded throw on NaN. A 0 kg value,
      // which includes Empty, prints the full-stop resource.
      if (double.IsNaN(this.weight))
      {
        result = Resources.InvalidWeight;
      }
      else if (this.weight == 0)
      {
        result = Resources.full_stop;
      }
      else
      {
        result = string.Format(Defaults.Culture, Resources.Weight_Format1, KilogramsRounded, Lbs);
      }

      return result;
    }
    #endregion
  }
}
