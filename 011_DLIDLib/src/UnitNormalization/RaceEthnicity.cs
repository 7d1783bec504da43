using App.DriverLicensing;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelmeVel.DLIDLib.UnitNormalization
{
  /// <summary>Encapsulation of combined race/ethnicity data object.</summary>
  public struct RaceEthnicity
    : IEquatable<RaceEthnicity>
  {
    /// <summary>An empty race/ethnicity.</summary>
    public static readonly RaceEthnicity Empty;

    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private Race race;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private Ethnicity ethnicity;

    #region constructor

    internal RaceEthnicity(string input)
      : this()
    {
      Race raceX;
      Ethnicity ethX;

      if (input != null)
      {
        if (input.Length > 1)
        {
          string s1 = Strings.Left(input, input.Length - 1).ToUpper(Defaults.Culture);
          if (Operators.CompareString(s1, "I", false) == 0)
          {
            raceX = Race.Alaskan_AmericanIndian;
          }
          else if (Operators.CompareString(s1, "A", false) == 0)
          {
            raceX = Race.Asian_PacificIslander;
          }
          else if (Operators.CompareString(s1, "B", false) == 0)
          {
            raceX = Race.Black;
          }
          else if (Operators.CompareString(s1, "W", false) == 0)
          {
            raceX = Race.White;
          }
          else
          {
            raceX = Race.Invalid;
          }
          this.race = raceX;

          string s2 = Strings.Right(input, 1).ToUpper(Defaults.Culture);
          if (Operators.CompareString(s2, "H", false) == 0)
          {
            ethX = Ethnicity.Hispanic;
          }
          else if (Operators.CompareString(s2, "O", false) == 0)
          {
            ethX = Ethnicity.Other;
          }
          else if (Operators.CompareString(s2, "U", false) == 0)
          {
            ethX = Ethnicity.Unknown;
          }
          else
          {
            ethX = Ethnicity.Invalid;
          }
          this.ethnicity = ethX;
        }
      }
    }

    #endregion

    #region properties

    /// <summary>Player's race (as determined by DPS).</summary>
    public Race Race
    {
      get
      {
        return this.race;
      }
    }

    /// <summary>Player's ethnicity (as indicated on the driver's license).</summary>
    public Ethnicity Ethnicity
    {
      get
      {
        return this.ethnicity;
      }
    }

    #endregion

    #region class methods

    /// <summary>Returns a unique hashcode for the structure.</summary>
    public override int GetHashCode()
    {
      int _retVal_On0 = default(int);
      int unchecked_Base_32bitRollover = 0;

      unchecked_Base_32bitRollover ^= ((int)this.race).GetHashCode();
      unchecked_Base_32bitRollover ^= ((int)this.ethnicity).GetHashCode();
      _retVal_On0 = unchecked_Base_32bitRollover;
      return _retVal_On0;
    }

    ///<summary>Tests two race/ethnicity structures for equality.</summary>
    public Boolean Equals(RaceEthnicity other)
    {
      Boolean _retVal_On0 = default(Boolean);

      //NOTE: early '05 CA guidelines indicate that a combined field such as this
      //will be recorded in DPPS as separate fields to ease reporting. This
      //simplifies this struct, since we can get away with simple comparisons.
      if (this.race == other.race &&
          this.ethnicity == other.ethnicity
       )
        _retVal_On0 = true;
      else
        _retVal_On0 = false;
      return _retVal_On0;
    }

    /// <summary>Tests if two race/ethnicity structures are equal.</summary>
    public static Boolean operator ==(RaceEthnicity x, RaceEthnicity y)
    {
      Boolean _retVal_On0 = default(Boolean);

      _retVal_On0 = x.Equals(y);
      return _retVal_On0;
    }

    /// <summary>Tests if two race/ethnicity structures are unequal.</summary>
    public static Boolean operator !=(RaceEthnicity x, RaceEthnicity y)
    {
      Boolean _retVal_On0 = default(Boolean);

      _retVal_On0 = !x.Equals(y);

      return _retVal_On0;
    }
    /// <summary>Returns a textual description of the Race/Ethnicity</summary>
    public override string ToString()
    {
      string _retVal_On0 = default(string);

      _retVal_On0 = race.ToString() + "/" + ethnicity.ToString();

      return _retVal_On0;
    }
    #endregion
  }
}
