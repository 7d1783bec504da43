using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace MelmeVel.DLIDLib.UnitNormalization
{
  /// <summary>
  /// An encapsulation of name components.
  /// </summary>
  public struct Name
    : IEquatable<Name>
  {
    /// <summary>
    /// An empty name
    /// </summary>
    public static readonly Name Empty;

    /// <summary>
    /// Only title, first, middle, last and suffix take part in Equals and GetHashCode. rawName and
    /// isValid do not, so two names with different raw text can still be equal.
    /// </summary>
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string title;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string firstname;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string middlename;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string lastname;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string suffix;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private bool isValid;
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    private string rawName;

    /// <summary>
    /// Structures a new name
    /// </summary>
    /// <param name="Title">Name prefix.</param>
    /// <param name="FirstName">First name.</param>
    /// <param name="MiddleName">Middle name, if any.</param>
    /// <param name="LastName">Last name.</param>
    /// <param name="Suffix">Suffix, if any.</param>
    public Name(string Title, string FirstName, string MiddleName, string LastName, string Suffix)
      : this()
    {
      this.title = Title;
      this.firstname = FirstName;
      this.middlename = Defaults.inBlank(MiddleName);
      this.lastname = LastName;
      this.suffix = Defaults.inBlank(Suffix);
      // ParseCheck must run before ValidCheck, because it can move text out of the first and last
      // names that ValidCheck then tests.
      this.ParseCheck();
      this.ValidCheck();
    }
    /// <summary>
    /// Structures a new name
    /// </summary>
    /// <param name="FirstName">First name.</param>
    /// <param name="MiddleName">Middle name, if any.</param>
    /// <param name="LastName">Last name.</param>
    public Name(string FirstName, string MiddleName, string LastName)
      : this()
    {
      this.firstname = FirstName;
      this.middlename = Defaults.inBlank(MiddleName);
      this.lastname = LastName;
      this.ParseCheck();
      this.ValidCheck();
    }
    /// <summary>
    /// Structures a new name
    /// </summary>
    /// <param name="FirstName">First name.</param>
    /// <param name="LastName">Last name.</param>
    public Name(string FirstName, string LastName)
      : this()
    {
      this.firstname = FirstName;
      this.lastname = LastName;
      this.ParseCheck();
      this.ValidCheck();
    }
    /// <summary>
    /// Constructs a name (used for internal DL magstripe construction)
    /// </summary>
    /// <param name="nameStruct">The name structure to parse.</param>
    /// <param name="rawName">The raw name stream.</param>
    internal Name(PersonName nameStruct, string rawName = null)
              : this()
    {
      // The parsed components are copied as given. A non-empty rawName argument replaces the
      // RawName from the structure, so RawName holds the exact input text.
      this.title = nameStruct.Prefix;
      var n = nameStruct.FirstName; this.firstname = n;
      var m = nameStruct.MiddleName; this.middlename = m;
      var l = nameStruct.LastName; this.lastname = l;
      this.suffix = nameStruct.Suffix;
      var name = nameStruct.RawName; this.rawName = name;
      if (!String.IsNullOrEmpty(rawName)) this.rawName = rawName;
      this.ParseCheck();
      this.ValidCheck();
    }
    #region properties


    #region name components

    /// <summary>
    /// Returns the name prefix (Mr., Ms., Dr.)
    /// </summary>
    public string Title
    {
      get
      {
        return this.title;
      }
    }

    /// <summary>Returns the first name component.</summary>
    public string FirstName
    {
      get
      {
        return this.firstname;
      }
    }

    /// <summary>Returns the middle name component.</summary>
    public string MiddleNames
    {
      get
      {
        return this.middlename;
      }
    }

    /// <summary>Returns the last name component.</summary>
    public string LastName
    {
      get
      {
        return this.lastname;
      }
    }

    /// <summary>Returns the name suffix (Jr., Sr., etc.)</summary>
    public string Suffix
    {
      get
      {
        return this.suffix;
      }
    }
    #endregion

    /// <summary>Returns true, if the name appears to be a valid name; false, otherwise.</summary>
    public bool IsValid
    {
      get
      {
        return this.isValid;
      }
    }
    /// <summary>Returns the raw name string</summary>
    public string RawName
    {
      get
      {
        return this.rawName;
      }
    }
    #endregion
    #region class methods

    #region parsers

    /// <summary>
    /// Parse a raw name string into a name.
    /// </summary>
    /// <param name="rawName">The raw name stream.</param>
    /// <param name="issuer">The issuing agency (required for proper name parsing).</param>
    /// <param name="format">The barcode segment that originated the inpit.</param>
    /// <param name="customRule">If non-zero, specifies a custom ordering rule set.</param>
    /// <param name="decodeProfile">Profiling level for the parser.</param>
    /// <returns>A name object.</returns>
    internal static Name CreateFromSource(string rawName, Issuer issuer, SourceFormat format, byte customRule = default(byte), byte decodeProfile = default(byte))
    {
      Name retVal;
      switch (format)
      {
        case SourceFormat.MagStripe:
          // The raw string is passed both to the parser and as the raw name. MagStripe input
          // ignores decodeProfile. Any other format throws ArgumentException.
          retVal = new Name(PersonName.Parse(rawName, issuer, customRule), rawName);
          break;
        case SourceFormat.PDF417:
          retVal = new Name(PersonName.Parse(rawName, issuer, customRule, decodeProfile), rawName);
          break;
        default:
          throw new ArgumentException("unknown format:" + format.ToString(), "format");
      }

      return retVal;
    }

    #endregion

    /// <summary>
    /// Returns a unique hashcode for the structure
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      int result = default(int);
      int hashCode = 0;

      // Null components are skipped. Because XOR ignores order, swapped first and last names hash
      // alike, which only causes collisions. This matches Equals, which compares the same five
      // fields.
      if (this.title != null)
        hashCode ^= this.title.GetHashCode();
      if (this.firstname != null)
        hashCode ^= this.firstname.GetHashCode();
      if (this.middlename != null)
        hashCode ^= this.middlename.GetHashCode();
      if (this.lastname != null)
        hashCode ^= this.lastname.GetHashCode();
      if (this.suffix != null)
        hashCode ^= this.suffix.GetHashCode();

      result = hashCode;
      return result;
    }

    /// <summary>
    /// Tests if names are identical
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public Boolean Equals(Name other)
    {
      Boolean result = default(Boolean);

      // Object.Equals compares strings ordinally and treats null and "" as different, so a blank
      // middle name can differ from a null one.
      if (Object.Equals(this.title, other.title) &&
         Object.Equals(this.firstname, other.firstname) &&
         Object.Equals(this.middlename, other.middlename) &&
         Object.Equals(this.lastname, other.lastname) &&
         Object.Equals(this.suffix, other.suffix)
       )
        result = true;
      else
        result = false;
      return result;
    }

    /// <summary>Tests if two name structures are equal.</summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public static Boolean operator ==(Name x, Name y)
    {
      Boolean result = default(Boolean);

      result = x.Equals(y);
      return result;
    }

    /// <summary>Tests if two name structures are unequal.</summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public static Boolean operator !=(Name x, Name y)
    {
      Boolean result = default(Boolean);

      result = !x.Equals(y);
      return result;
    }

    /// <summary>
    /// Returns a textual representation of the name.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      string result = default(string);

      // An invalid name returns rawName, which may be null. Operators.CompareString treats null as
      // "", so null and empty components are left out of the output.
      if (this.isValid)
      {
        var builder = new StringBuilder();

        if (Operators.CompareString(this.title, "", false) > 0)
        {
          builder.Append(this.title + " ");
        }
        if (Operators.CompareString(this.firstname, "", false) > 0)
        {
          builder.Append(this.firstname);
        }
        if (Operators.CompareString(this.middlename, "", false) > 0)
        {
          builder.Append(" " + this.middlename);
        }
        if (Operators.CompareString(this.lastname, "", false) > 0)
        {
          builder.Append(" " + this.lastname);
        }
        if (Operators.CompareString(this.suffix, "", false) > 0)
        {
          builder.Append(" " + this.suffix);
        }

        result = builder.ToString();
      }
      else
        result = this.rawName;

      return result;
    }
    #endregion
    #region helper methods

    /// <summary>
    /// Parses that abstract name into it's constituent components.
    /// </summary>
    private void ParseCheck()
    {
      // A suffix is only searched for when none was supplied. The search checks the first, then
      // the last, then the middle name for a trailing space-separated numeric token. For example,
      // first name "JOHN 3" gives "JOHN" with suffix "3".
      int x;

      //Split a numeric suffix off the first name.
      if (string.IsNullOrEmpty(this.suffix))
      {
        x = this.firstname == null ? -1 : this.firstname.LastIndexOf(" ");
        if (x >= 0 && StringChecks.IsNumeric(this.firstname.Substring(x + 1), false))
        {
          this.suffix = this.firstname.Substring(x + 1);
          string tmpBase_1 = this.firstname;
          int tmpBase_2 = x;
          this.firstname = tmpBase_1.Remove(tmpBase_2, this.firstname.Length - x);
        }
        if (string.IsNullOrEmpty(this.suffix))
        {
          //can't find the suffix in the first name, so look in the last name?
          if (!string.IsNullOrEmpty(this.lastname))
          {
            x = this.lastname.LastIndexOf(" ");
            if (x >= 0 && StringChecks.IsNumeric(this.lastname.Substring(x + 1), false))
            {
              this.suffix = this.lastname.Substring(x + 1);
              string tmpBase_3 = this.lastname;
              int tmpBase_4 = x;
              this.lastname = tmpBase_3.Remove(tmpBase_4, this.lastname.Length - x);
            }
          }
        }

        // If we didn't find a suffix any of the standard positions, look in the middle name?
        if (string.IsNullOrEmpty(this.suffix))
        {
          if (!string.IsNullOrEmpty(this.middlename))
          {
            x = this.middlename.LastIndexOf(" ");
            // A middle name with no space that is entirely numeric becomes the suffix and leaves
            // the middle name empty.
            if (x > -1)
            {
              if (StringChecks.IsNumeric(this.middlename.Substring(x + 1), true))
              {
                this.suffix = this.middlename.Substring(x + 1);
                string tmpBase_5 = this.middlename;
                int tmpBase_6 = x;
                this.middlename = tmpBase_5.Remove(tmpBase_6, this.middlename.Length - x);
              }
            }
            else if (StringChecks.IsNumeric(this.middlename, false))
            {
              //just a suffix by itself
              this.suffix = this.middlename;
              this.middlename = string.Empty;
            }
          }
        }
      }

      //Split the middle name off the firstname
      if (string.IsNullOrEmpty(this.middlename))
      {
        // This runs after suffix removal, so "MARY ANN 2" gives first "MARY", middle "ANN" and
        // suffix "2". The test x > 0 means a leading space causes no split.
        x = this.firstname == null ? -1 : this.firstname.IndexOf(" ");
        if (x > 0)
        {
          this.middlename = FirstName.Substring(x + 1);
          this.firstname = this.firstname.Substring(0, x);
        }
      }

    }





    /// <summary>
    /// Validates the name names are non-empty
    /// </summary>
    /// <remarks>A name is considered valid if it has a first and last name.</remarks>
    private void ValidCheck()
    {
      // A name is valid only when both the first and last name are non-empty after parsing.
      this.isValid = !(string.IsNullOrEmpty(this.firstname) | string.IsNullOrEmpty(this.lastname));
    }
    #endregion
  }
}
