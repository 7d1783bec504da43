/*
 * Holds a postal address in six public string fields and normalizes a few layouts in its
 * constructor. When table-driven conditions on Country, State and ZipCode hold, a code at the end
 * of State moves into ZipCode. An Address2 that repeats the city and state, or matches a table
 * value, is cleared. Equality compares all six fields ordinally, the hash XORs them, and ToString
 * joins the non-empty parts with table separators. Empty is the default value, with every field
 * null.
 */
namespace MelmeVel.DLIDLib.UnitNormalization
{
    using App.DriverLicensing;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Text;

    public struct Address : IEquatable<Address>
    {
        public string Address1;
        public string Address2;
        public string ZipCode;
        public string State;
        public string Country;
        public string City;
        public static readonly Address Empty;
        public Address(string Address1, string Address2, string City, string State, string ZipCode, string Country)
        {
            // Building a complete instance and assigning it to this means every field is assigned
            // before the constructor reads its own members, as a struct constructor requires.
            Address address = new Address {
                Address1 = Address1,
                Address2 = Address2,
                City = City,
                State = State,
                ZipCode = ZipCode,
                Country = Country
            };
            this = address;
            // The test uses the Country parameter and the State field, which hold the same values
            // at this point. The Like match uses CompareMethod.Text, so it ignores case.
            if ((Operators.CompareString(Country, StringTable.GetString(13838), false) == 0) && (!string.IsNullOrEmpty(this.State) && (string.IsNullOrEmpty(this.ZipCode) && LikeOperator.LikeString(this.State, StringTable.GetString(13851), CompareMethod.Text))))
            {
                // Moves the last seven characters of State into ZipCode and keeps what lies before
                // the eighth-last, so the one character between them is dropped. For a
                // 12-character State, ZipCode gets characters 6–12 and State keeps the first four,
                // without trailing spaces.
                this.ZipCode = Strings.Right(this.State, 7);
                this.State = this.State.Substring(0, (this.State.Length - 8)).TrimEnd(new char[] { ' ' });
            }
            // s is the original State argument, not the field that may have just been shortened,
            // so this test sees the value as passed in.
            string s = State;
            // The prefix is built from the current City and State fields, with the same separator
            // that ToString places between city and state. A match clears Address2 to null.
            if (((Operators.CompareString(s, StringTable.GetString(13870), false) == 0) || (Operators.CompareString(s, StringTable.GetString(13875), false) == 0)) && (!string.IsNullOrEmpty(this.Address2) && this.Address2.StartsWith(this.City + StringTable.GetString(2557) + this.State)))
            {
                this.Address2 = null;
            }
            if ((Operators.CompareString(State, StringTable.GetString(13880), false) == 0) && (Operators.CompareString(this.Address2, StringTable.GetString(13885), false) == 0))
            {
                // This sets Address2 to "" rather than null. ToString skips both, but Equals
                // treats "" and null as different, so addresses built along different paths can
                // compare unequal.
                this.Address2 = "";
            }
        }

        public override int GetHashCode()
        {
            // XORs the hashes of the non-null fields. Null fields add nothing, equal values in two
            // fields cancel out, and swapping values between fields leaves the hash unchanged.
            // Equal addresses still always hash alike.
            int hashCode = 0;
            if (this.Address1 != null)
            {
                hashCode ^= this.Address1.GetHashCode();
            }
            if (this.Address2 != null)
            {
                hashCode ^= this.Address2.GetHashCode();
            }
            if (this.City != null)
            {
                hashCode ^= this.City.GetHashCode();
            }
            if (this.State != null)
            {
                hashCode ^= this.State.GetHashCode();
            }
            if (this.ZipCode != null)
            {
                hashCode ^= this.ZipCode.GetHashCode();
            }
            if (this.Country != null)
            {
                hashCode ^= this.Country.GetHashCode();
            }
            return hashCode;
        }

        public bool Equals(Address other)
        {
            int num;
            // object.Equals on strings is ordinal and case-sensitive, and null equals only null.
            if (object.Equals(this.Address1, other.Address1) && object.Equals(this.Address2, other.Address2) && object.Equals(this.City, other.City) && object.Equals(this.State, other.State) && object.Equals(this.ZipCode, other.ZipCode) && object.Equals(this.Country, other.Country))
            {
                num = 1;
            }
            else
            {
                num = 0;
            }
            return (num != 0);
        }

        public static bool operator ==(Address x, Address y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Address x, Address y)
        {
            return !x.Equals(y);
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null Address1 appends nothing.
            builder.Append(this.Address1);
            if (!string.IsNullOrEmpty(this.Address2))
            {
                builder.Append(StringTable.GetString(13833) + this.Address2);
            }
            // Concatenation treats null as empty, so the city line is added when any one of City,
            // State or ZipCode is set. Its separators then appear even around the missing parts.
            if (!string.IsNullOrEmpty(this.City + this.State + this.ZipCode))
            {
                builder.Append(StringTable.GetString(13833) + this.City + StringTable.GetString(2557) + this.State + StringTable.GetString(2549) + this.ZipCode);
            }
            if (!string.IsNullOrEmpty(this.Country))
            {
                builder.Append(StringTable.GetString(13833) + this.Country);
            }
            return builder.ToString();
        }
    }
}
