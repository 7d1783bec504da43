-- Schema of the document library database (SQL Server Compact dialect), in the column order that the
-- entity classes of CaldaVel.MiteTia.DocumentLibrary read ("select *" rows, one column list per class).
-- DocumentLibrary.ats is built from this file and DocumentLibrary.Data.sql (see README). Statements end with ";".

create table [ProductInfo] ([id] int not null primary key, [name] nvarchar(100) not null, [version] nvarchar(20) not null, [build_date] datetime not null, [engine_version] nvarchar(20) not null);
create table [Reference] ([id] int IDENTITY(1,1) not null primary key, [name] nvarchar(400) not null, [assembly] nvarchar(400) not null);

create table [Issuer] ([id] int IDENTITY(1,1) not null primary key, [type] int not null, [code] nvarchar(10) not null, [alt_codes] nvarchar(100) null, [geographic_region] int not null, [valid] bit not null);
create table [IssuerResource] ([id] int not null, [culture_id] int not null, [name] nvarchar(100) not null);
create table [ClassType] ([id] int IDENTITY(1,1) not null primary key, [document_class] int not null);
create table [ClassResource] ([id] int not null, [culture_id] int not null, [name] nvarchar(100) not null);

create table [Document] ([id] int IDENTITY(1,1) not null primary key, [document_id] uniqueidentifier not null, [parent_id] int null, [issuer_id] int null, [class_type_id] int not null, [name] nvarchar(100) not null, [issue] nvarchar(50) null, [issue_type] nvarchar(50) null, [class_code] nvarchar(10) null, [keesing_code] nvarchar(20) null, [size] int not null, [mrz_type] int not null, [enabled] bit not null, [active] bit not null, [abstract] bit not null, [generic] bit not null, [eligible] bit not null, [side] bit not null);
create table [DocumentReference] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [reference_id] int not null);
create table [PropertyType] ([id] int IDENTITY(1,1) not null primary key, [reference_id] int not null, [name] nvarchar(100) not null);
create table [Property] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [value_field_id] int null, [value_boolean] bit null, [value_integer] int null);

create table [CaptureProfileType] ([id] int IDENTITY(1,1) not null primary key, [document_side] int not null, [light_spectrum] int not null, [light_axis] int not null, [active] bit not null);
create table [CaptureProfile] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null);

create table [Pattern] ([id] int not null primary key, [rows] tinyint not null, [cols] tinyint not null, [match_threshold] float not null);
create table [Feature] ([id] int IDENTITY(1,1) not null primary key, [pattern_id] int not null, [type] int not null);
create table [Channel] ([id] int IDENTITY(1,1) not null primary key, [feature_id] int not null, [type] int not null, [data] image not null);
create table [PatternImage] ([id] int IDENTITY(1,1) not null primary key, [stream] image not null, [cached] bit not null);

create table [SettingType] ([id] int IDENTITY(1,1) not null primary key, [reference_id] int not null, [name] nvarchar(100) not null);
create table [ConfigurationSetting] ([id] int IDENTITY(1,1) not null primary key, [type_id] int not null, [parent_id] int null, [priority] tinyint not null, [value_processor_id] int null, [value_boolean] bit null, [value_double] float null, [value_integer] int null, [value_string] ntext null);
create table [Setting] ([id] int IDENTITY(1,1) not null primary key, [type_id] int not null, [parent_id] int null, [priority] tinyint not null, [value_capture_profile_id] int null, [value_field_id] int null, [value_pattern_image_id] int null, [value_region_id] int null, [value_boolean] bit null, [value_double] float null, [value_integer] int null, [value_string] ntext null);
create table [ProcessorType] ([id] int IDENTITY(1,1) not null primary key, [reference_id] int not null, [configuration_setting_id] int null, [name] nvarchar(100) not null, [kind] int not null);
create table [Processor] ([id] int IDENTITY(1,1) not null primary key, [type_id] int not null, [setting_id] int null);
create table [Classification] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [processor_id] int not null);

create table [RegionType] ([id] int IDENTITY(1,1) not null primary key, [name] nvarchar(100) not null);
create table [Region] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [override_id] int null, [processor_id] int null, [anchor_id] int null, [capture_profile_id] int not null, [document_pattern_mask] bit not null, [document_element] int not null, [x] float not null, [y] float not null, [width] float not null, [height] float not null, [orientation_angle] int not null, [enabled] bit not null);
create table [ImageProcess] ([region_id] int not null, [processor_id] int not null, [priority] tinyint not null);

create table [FieldType] ([id] int IDENTITY(1,1) not null primary key, [reference_id] int not null, [name] nvarchar(100) not null);
create table [FieldResource] ([id] int not null, [culture_id] int not null, [name] nvarchar(100) not null, [description] ntext null);
create table [Field] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [override_id] int null, [processor_id] int not null, [region_id] int null, [custom] bit not null, [enabled] bit not null, [active] bit not null, [hidden] bit not null);
create table [Formatter] ([field_id] int not null, [processor_id] int not null, [priority] tinyint not null);
create table [SubFieldType] ([id] int IDENTITY(1,1) not null primary key, [name] nvarchar(100) not null);
create table [SubField] ([id] int IDENTITY(1,1) not null primary key, [field_id] int not null, [type_id] int not null, [position] smallint not null, [length] smallint not null, [begin_delimiter] nvarchar(10) null, [end_delimiter] nvarchar(10) null);

create table [AuthenticationType] ([id] int IDENTITY(1,1) not null primary key, [name] nvarchar(100) not null);
create table [AuthenticationResource] ([id] int not null, [culture_id] int not null, [name] nvarchar(100) not null, [description] ntext null, [information] ntext null, [actions] ntext null, [disposition_positive] ntext null, [disposition_negative] ntext null);
create table [Authentication] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [processor_id] int not null, [custom] bit not null, [enabled] bit not null, [active] bit not null, [confidence] float not null, [importance] float not null);

create table [ValidationType] ([id] int IDENTITY(1,1) not null primary key, [name] nvarchar(100) not null);
create table [Validation] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [processor_id] int not null, [priority] tinyint not null);
create table [AnchorType] ([id] int IDENTITY(1,1) not null primary key, [reference_id] int not null, [name] nvarchar(100) not null);
create table [Anchor] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [type_id] int not null, [field_id] int null, [region_id] int null, [validation_id] int null, [enabled] bit not null);
create table [Inhibit] ([id] int IDENTITY(1,1) not null primary key, [document_id] int not null, [anchor_id] int null, [authentication_id] int null, [field_id] int null, [region_id] int null);
