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

    /// <summary>
    /// Both fields keep their zero enum values unless the string constructor sees two or more
    /// characters, so Empty, default(RaceEthnicity) and a null or one-character input are all
    /// equal.
    /// </summary>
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
          // Every character but the last forms the race code, so only a two-character input can
          // give a valid race: "WH" gives White, but "AWH" gives Invalid because "AW" matches no
          // code.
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

          // The last character is always the ethnicity; upper-casing with Defaults.Culture makes
          // "wh" match like "WH".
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
      int result = default(int);
      int hashCode = 0;

      // Both fields feed the hash, so values that are equal under Equals always hash equal.
      hashCode ^= ((int)this.race).GetHashCode();
      hashCode ^= ((int)this.ethnicity).GetHashCode();
      result = hashCode;
      return result;
    }

    ///<summary>Tests two race/ethnicity structures for equality.</summary>
    public Boolean Equals(RaceEthnicity other)
    {
      Boolean result = default(Boolean);

      //NOTE: early '05 CA guidelines indicate that a combined field such as this
      //will be recorded in DPPS as separate fields to ease reporting. This
      //simplifies this struct, since we can get away with simple comparisons.
      if (this.race == other.race &&
          this.ethnicity == other.ethnicity
       )
        result = true;
      else
        result = false;
      return result;
    }

    /// <summary>Tests if two race/ethnicity structures are equal.</summary>
    public static Boolean operator ==(RaceEthnicity x, RaceEthnicity y)
    {
      Boolean result = default(Boolean);

      result = x.Equals(y);
      return result;
    }

    /// <summary>Tests if two race/ethnicity structures are unequal.</summary>
    public static Boolean operator !=(RaceEthnicity x, RaceEthnicity y)
    {
      Boolean result = default(Boolean);

      result = !x.Equals(y);

      return result;
    }
    /// <summary>Returns a textual description of the Race/Ethnicity</summary>
    public override string ToString()
    {
      string result = default(string);

      // Joins the two enum member names with a slash, e.g. "White/Hispanic".
      result = race.ToString() + "/" + ethnicity.ToString();

      return result;
    }
    #endregion
  }
}
