/*
 * Normalizes a height read from text into centimeters, stored as one double. It converts back to
 * whole inches, whole centimeters, meters, or feet and inches rounded to quarter inches. The
 * internal constructor reads the text by pattern-matched feet/inches forms, by plain numbers whose
 * meaning depends on the Mode and their range, or by numbers with a unit suffix. A value of 0
 * means nothing was recognized and equals Empty. NaN marks Invalid, and Equals and ToString handle
 * it separately. Unsupported modes and out-of-range inputs raise ArgumentException.
 */
namespace MelmeVel.DLIDLib.UnitNormalization
{
    using App.DriverLicensing;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;

    public struct Height : IEquatable<Height>
    {
        /// <summary>
        /// Height in centimeters: 0.0 when no reading matched, NaN for Invalid.
        /// </summary>
        private double m_Height;
        public static readonly Height Empty;
        public static readonly Height Invalid;
        private const double Inch2Cm = 2.54;

        /// <summary>
        /// Input that matches none of the branches below, including null or empty, leaves the
        /// height at 0, so it equals Empty.
        /// </summary>
        internal Height(string str, Mode agency = Mode.NorthCarolina)
        {
            this.m_Height = 0.0;
            // Either table pattern selects the form where the first character is feet and the text
            // from index 2 on is inches. For a first character '5' and "10" from index 2, (60 +
            // 10) × 2.54 gives 177.8 cm.
            if (LikeOperator.LikeString(str, StringTable.GetString(13951), CompareMethod.Text) || LikeOperator.LikeString(str, StringTable.GetString(13966), CompareMethod.Text))
            {
                double num3 = double.Parse(Conversions.ToString(str[0]), Defaults.Culture) * 12.0;
                double num2 = double.Parse(str.Substring(2), Defaults.Culture);
                this.m_Height = (num3 + num2) * Inch2Cm;
            }
            else if (Versioned.IsNumeric(str))
            {
                double num4 = double.Parse(str, Defaults.Culture);
                switch (agency)
                {
                    case Mode.Colorado:
                        // Colorado numbers are taken as centimeters unchanged.
                        this.m_Height = num4;
                        break;

                    case Mode.Michigan:
                    {
                        // Values up to 84 are total inches. Values falling between the bands, such
                        // as 84.5, negatives, and values above 999 match nothing and leave 0.
                        if ((num4 >= 0.0) && (num4 <= 84.0))
                        {
                            this.m_Height = num4 * Inch2Cm;
                        }
                        else if ((num4 >= 85.0) && (num4 <= 214.0))
                        {
                            // Michigan rejects the 85–214 band, while North Carolina reads it as
                            // centimeters.
                            throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14050) }));
                        }
                        else if ((num4 >= 215.0) && ((num4 <= 999.0) && (str.Length == 3)))
                        {
                            // A three-digit value in this band is feet, then two inch digits.
                            // "510" gives 5 × 12 + 10 = 70 inches, or 177.8 cm, while "515" is
                            // rejected because 15 exceeds 11.
                            int num6 = int.Parse(str.Substring(1), Defaults.Culture);
                            if ((num6 < 0) || (num6 > 11))
                            {
                                throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14131) }));
                            }
                            double num3 = double.Parse(Conversions.ToString(str[0]), Defaults.Culture) * 12.0;
                            double num2 = double.Parse(str.Substring(1, 2), Defaults.Culture);
                            this.m_Height = (num3 + num2) * Inch2Cm;
                        }
                        break;
                    }
                    case Mode.NewYork:
                        // A two-character value gets a table string inserted after its first
                        // character before the length check.
                        if (str.Length == 2)
                        {
                            str = str.Insert(1, StringTable.GetString(10245));
                        }
                        if (str.Length != 3)
                        {
                            throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14209) + agency.ToString() + StringTable.GetString(2916) }));
                        }
                        // The last two digits pick the layout. If they are 0–11, the value is feet
                        // plus inches, so "511" gives 71 inches, or 180.34 cm. A larger pair must
                        // follow a first character equal to the same table entry, and the pair is
                        // then total inches.
                        int num5 = int.Parse(str.Substring(1), Defaults.Culture);
                        if ((num5 >= 0) && (num5 <= 11))
                        {
                            int num8 = checked(int.Parse(Conversions.ToString(str[0]), Defaults.Culture) * 12);
                            int num9 = int.Parse(str.Substring(1, 2), Defaults.Culture);
                            this.m_Height = checked(num8 + num9) * Inch2Cm;
                        }
                        else
                        {
                            if (Operators.CompareString(str.Substring(0, 1), StringTable.GetString(10245), false) != 0)
                            {
                                throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14172) + agency.ToString() + StringTable.GetString(2916) }));
                            }
                            int num7 = int.Parse(str.Substring(1), Defaults.Culture);
                            this.m_Height = num7 * Inch2Cm;
                        }
                        break;

                    case Mode.NorthCarolina:
                    {
                        if ((num4 >= 0.0) && (num4 <= 84.0))
                        {
                            this.m_Height = num4 * Inch2Cm;
                        }
                        else if ((num4 >= 85.0) && (num4 <= 214.0))
                        {
                            // North Carolina reads 85–214 directly as centimeters.
                            this.m_Height = num4;
                        }
                        else if ((num4 >= 215.0) && ((num4 <= 999.0) && (str.Length == 3)))
                        {
                            // Uses the same three-digit feet-and-inches reading as Michigan, with
                            // the same 0–11 limit on inches.
                            int num12 = int.Parse(str.Substring(1), Defaults.Culture);
                            if ((num12 < 0) || (num12 > 11))
                            {
                                throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14250) }));
                            }
                            double num3 = double.Parse(Conversions.ToString(str[0]), Defaults.Culture) * 12.0;
                            double num2 = double.Parse(str.Substring(1, 2), Defaults.Culture);
                            this.m_Height = (num3 + num2) * Inch2Cm;
                        }
                        break;
                    }
                    default:
                        // Only the four modes handled above accept plain numbers.
                        throw new ArgumentException(StringTable.GetString(14311) + agency.ToString());
                }
            }
            else if (!string.IsNullOrEmpty(str))
            {
                str = str.ToUpper(Defaults.Culture);
                // With the first suffix, North Carolina and Michigan read the number as inches.
                // The last two characters are dropped, and TrimEnd with an empty array removes
                // trailing white space before parsing.
                if (str.EndsWith(StringTable.GetString(14348), StringComparison.OrdinalIgnoreCase))
                {
                    switch (agency)
                    {
                        case Mode.NorthCarolina:
                        case Mode.Michigan:
                        {
                            double num13 = double.Parse(Strings.Left(str, checked(str.Length - 2)).TrimEnd(new char[0]), Defaults.Culture);
                            this.m_Height = num13 * Inch2Cm;
                            break;
                        }
                        default:
                            throw new ArgumentException(StringTable.GetString(14311) + agency.ToString());
                    }
                }
                else
                {
                    // Other non-numeric text must end with the second suffix or it is rejected.
                    // After the suffix test, only North Carolina and Colorado accept it, and the
                    // number is taken as centimeters.
                    if (!str.EndsWith(StringTable.GetString(14353), StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException(string.Format(Defaults.Culture, StringTable.GetString(13979), new object[] { str, StringTable.GetString(14358) }));
                    }
                    switch (agency)
                    {
                        case Mode.NorthCarolina:
                        case Mode.Colorado:
                            break;

                        default:
                            throw new ArgumentException(StringTable.GetString(14311) + agency.ToString());
                    }
                    double num11 = double.Parse(Strings.Left(str, checked(str.Length - 2)).TrimEnd(new char[0]), Defaults.Culture);
                    this.m_Height = num11;
                }
            }
        }

        /// <summary>
        /// Used only by the static constructor, to create Invalid.
        /// </summary>
        private Height(double cm)
        {
            this.m_Height = cm;
        }

        static Height()
        {
            // Empty keeps the default 0 and Invalid gets NaN, so the two never compare equal.
            Invalid = new Height(double.NaN);
        }

        public int Inches
        {
            get
            {
                // Math.Round rounds halves to the nearest even number. For Invalid, the checked
                // cast of NaN throws OverflowException.
                return checked((int) Math.Round(this.m_Height / Inch2Cm));
            }
        }
        public int Cm
        {
            get
            {
                return checked((int) Math.Round(this.m_Height));
            }
        }
        public string Imperial
        {
            get
            {
                // Rounds the inch fraction to a quarter. At least 0.876 adds a whole inch,
                // 0.626–0.875 adds 0.75, 0.376–0.625 adds 0.5, 0.125–0.375 adds 0.25, and below
                // 0.125 adds nothing. For 180 cm, 70.866 inches gives 70.75, so feet is 5 and the
                // remainder 10.75.
                double inches = Math.Floor(this.m_Height / Inch2Cm);
                double fraction = (this.m_Height / Inch2Cm) - inches;
                if (fraction >= 0.876)
                {
                    if (fraction <= 1.0)
                    {
                        inches += 1.0;
                    }
                }
                else if (fraction >= 0.626)
                {
                    if (fraction <= 0.875)
                    {
                        inches += 0.75;
                    }
                }
                else if (fraction >= 0.376)
                {
                    if (fraction <= 0.625)
                    {
                        inches += 0.5;
                    }
                }
                else if ((fraction >= 0.125) && (fraction <= 0.375))
                {
                    inches += 0.25;
                }
                int feet = checked((int) Math.Round(Math.Floor((double) (inches / 12.0))));
                double remainingInches = inches % 12.0;
                return string.Format(Defaults.Culture, StringTable.GetString(13888), new object[] { feet, remainingInches });
            }
        }

        public decimal Meters
        {
            get
            {
                // Converting NaN to decimal throws OverflowException; ToString handles NaN before
                // it reaches this property.
                decimal d = new decimal(this.m_Height / 100.0);
                return decimal.Round(d, 2);
            }
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            // XOR with 0 leaves the double's own hash unchanged.
            return (hashCode ^ this.m_Height.GetHashCode());
        }

        public bool Equals(Height other)
        {
            // Unlike == on doubles, this treats two NaN values as equal, so Invalid equals
            // Invalid. The non-short-circuit & evaluates both tests.
            return (double.IsNaN(this.m_Height) & double.IsNaN(other.m_Height)) || (this.m_Height == other.m_Height);
        }

        public static bool operator ==(Height x, Height y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Height x, Height y)
        {
            return !x.Equals(y);
        }

        public override string ToString()
        {
            string str;
            if (double.IsNaN(this.m_Height))
            {
                // NaN and 0 each return a fixed table string, so Meters and Imperial are used only
                // for real values.
                return StringTable.GetString(13936);
            }
            if (this.m_Height == 0.0)
            {
                return StringTable.GetString(4903);
            }
            str = string.Format(Defaults.Culture, StringTable.GetString(13915), new object[] { this.Meters, this.Imperial });
            return str;
        }
    }
}
