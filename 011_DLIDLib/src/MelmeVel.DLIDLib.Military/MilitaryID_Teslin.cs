/*
 * Base for Teslin military ID cards. Parse checks the text prefix, reads a 9-character header and
 * builds the subclass that matches the header's marker and version. The constructor splits the
 * text after the header into a field block of cardHeader.Reserved characters and a trailing photo
 * part. The field block goes into one TrackDataParser, fieldReader, which is consumed strictly in
 * order: ReadCommonFields reads first, then subclass constructors continue from where it stopped,
 * so changing any field width shifts every later field. The photo part is kept as text and becomes
 * a Photo only on first access.
 */
using System;
using App.DriverLicensing;

namespace MelmeVel.DLIDLib.Military
{
    public abstract partial class MilitaryID_Teslin : IIdentification, IMilitaryID
    {
        /// <summary>
        /// Parsed header; its Marker, Version and Reserved values drive the choice of subclass and
        /// the length of the field block.
        /// </summary>
        internal JurisdictionSubfile cardHeader;
        /// <summary>
        /// Subclasses test this flag to decide which trailing fields follow in the field block.
        /// </summary>
        internal Boolean isSponsor;
        internal UnitNormalization.Name name;
        internal String pdi;
        internal String fsn;
        internal String reservedText;
        internal String dds;
        internal UnitNormalization.Height height;
        internal UnitNormalization.Weight weight;
        internal UnitNormalization.HairColor hairColor;
        internal UnitNormalization.EyeColor eyeColor;
        internal DateTime birthdate;
        internal String formNumber;
        internal DateTime issueDate;
        internal DateTime expirationDate;
        internal String securityCode;
        internal String scc;
        internal String status;
        internal String branch;
        internal String rank;
        /// <summary>
        /// Text after the field block, turned into a Photo lazily by the Photo property.
        /// </summary>
        internal String rawPhotoData;
        /// <summary>
        /// Shared reader inside the field block; each read advances it, so subclasses must read in
        /// the card's field order.
        /// </summary>
        internal TrackDataParser fieldReader;
        UnitNormalization.Photo photo;
        /// <summary>
        /// Set by the first Photo read, so conversion is tried at most once even when no photo
        /// results.
        /// </summary>
        Boolean photoLoaded;

        public String Type
        {
            get { return (this.cardHeader.Marker); }
        }

        public Byte Version
        {
            get { return (this.cardHeader.Version); }
        }

        public Boolean IsSponsor
        {
            get { return (this.isSponsor); }
        }

        public String PDI
        {
            get { return (this.pdi); }
        }

        public String FSN
        {
            get { return (this.fsn); }
        }

        public String DDS
        {
            get { return (this.dds); }
        }

        public DateTime Birthdate
        {
            get { return (this.birthdate); }
        }

        public String FormNumber
        {
            get { return (this.formNumber); }
        }

        public DateTime IssueDate
        {
            get { return (this.issueDate); }
        }

        public DateTime ExpirationDate
        {
            get { return (this.expirationDate); }
        }

        public String SecurityCode
        {
            get { return (this.securityCode); }
        }

        public String SCC
        {
            get { return (this.scc); }
        }

        public String Status
        {
            get { return (this.status); }
        }

        public String Branch
        {
            get { return (this.branch); }
        }

        public String Rank
        {
            get { return (this.rank); }
        }

        public UnitNormalization.Photo Photo
        {
            get
            {
                // Later calls return the cached value; when the raw data was null or empty, that
                // cached value stays null.
                if( !this.photoLoaded )
                {
                    if(String.IsNullOrEmpty( this.rawPhotoData ) == false)
                    {
                        this.photo = new UnitNormalization.Photo( this.rawPhotoData, UnitNormalization.EmbeddedImageFormat.JPEG, this );
                    }
                    this.photoLoaded = true;
                }

                return( this.photo );
            }
        }


        /// <summary>
        /// Runs before any subclass constructor body, so the common fields are already read when
        /// subclasses continue with fieldReader. Example: with Reserved 200 and 1,000 characters of
        /// data, characters 9 to 208 form the field block and the remaining 791 are photo data.
        /// Substring throws ArgumentOutOfRangeException when the data is shorter than 9 + Reserved.
        /// </summary>
        internal MilitaryID_Teslin( JurisdictionSubfile header, String data )
        {
            this.cardHeader = header;
            this.fieldReader = new TrackDataParser( data.Substring(9, this.cardHeader.Reserved) );
            this.ReadCommonFields();
            // Depends only on the header length, not on how far ReadCommonFields moved the reader.
            this.rawPhotoData = data.Substring(9 + this.cardHeader.Reserved);
        }

        public IdType IdType
        {
            get { return (IdType.Military); }
        }
        public Issuer Issuer
        {
            get { return (Issuer.USStateDepartment); }
        }
        public UnitNormalization.Name Name
        {
            get { return (this.name); }
        }
        public int Age
        {
            get { return AgeCalculator.GetAge(birthdate); }
        }
        public UnitNormalization.Height Height
        {
            get { return (this.height); }
        }
        public UnitNormalization.Weight Weight
        {
            get { return (this.weight); }
        }
        public UnitNormalization.HairColor HairColor
        {
            get { return (this.hairColor); }
        }
        public UnitNormalization.EyeColor EyeColor
        {
            get { return (this.eyeColor); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.Gender IIdentification.Gender
        {
            get { return (UnitNormalization.Gender.Unspecified); }
        }
        global::MelmeVel.DLIDLib.UnitNormalization.Address IIdentification.Address
        {
            //  Teslin cards don't have address, so return empty UnitNormalization.Address object.
            get { return (UnitNormalization.Address.Empty); }
        }

        /// <summary>
        /// Each subclass implements this to read its own block from the given parser.
        /// </summary>
        internal abstract void ReadFields( TrackDataParser parser );

        /// <summary>
        /// The data must be longer than 9 characters and start with the expected prefix, or
        /// InvalidFormatException is thrown. The marker, compared ordinally, then selects the
        /// family. US-marked cards accept versions 1 to 3 and CV-marked cards only version 3. Any
        /// other version or marker throws InvalidFormatException with that version or marker
        /// appended to the message.
        /// </summary>
        internal static MilitaryID_Teslin Parse( String data )
        {
            if (data.Length <= 9 || !data.StartsWith( StringTable.GetString( 4319 ) ))
                throw new InvalidFormatException( StringTable.GetString( 11408 ) );

            // Only the first 9 characters go to the header, whereas ParseUS and ParseCV pass the
            // whole text.
            JurisdictionSubfile header = new JurisdictionSubfile( data.Substring( 0, 9 ) );    //  Header
            MilitaryID_Teslin result;

            if (String.CompareOrdinal( header.Marker, StringTable.GetString( 11228 ) ) == 0)
            {
                switch( header.Version )
                {
                    case 1:
                        result = new MilitaryID_TeslinUS1( header, data );
                        break;
                    case 2:
                        result = new MilitaryID_TeslinUS2( header, data );
                        break;
                    case 3:
                        result = new MilitaryID_TeslinUS3( header, data );
                        break;
                    default:
                        throw new InvalidFormatException( StringTable.GetString( 11319 ) + header.Version.ToString() );
                }
            }
            else if (String.CompareOrdinal( header.Marker, StringTable.GetString( 11237 ) ) == 0)
            {
                if (header.Version != 3)
                    throw new InvalidFormatException( StringTable.GetString( 11319 ) + header.Version.ToString() );

                result = new MilitaryID_TeslinCV3( header, data );
            }
            else
            {
                throw new InvalidFormatException( StringTable.GetString( 11246 ) + header.Marker );
            }

            return( result );
        }
    }
}
