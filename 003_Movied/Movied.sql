-- The tables of a new Movied database (.mvd), in the SQLite dialect of the OleDb stand-in (stubs/OleDb).
-- Declared types give the .NET types the code casts to: INT Int32, SMALLINT Int16, TINYINT Byte,
-- REAL Single, DECIMAL Decimal, DATETIME DateTime, BIT Boolean, TEXT String, BLOB byte[].
-- An INTEGER PRIMARY KEY comes back as Int64 and the stand-in's FillSchema makes it Int32.
-- Dictionaries: column 0 the ID, column 1 the name, column 2 the local name.

CREATE TABLE [Roles] ([RoleID] INTEGER PRIMARY KEY AUTOINCREMENT, [RoleName] TEXT, [LocalName] TEXT);
CREATE TABLE [Genres] ([GenreID] INTEGER PRIMARY KEY AUTOINCREMENT, [GenreName] TEXT, [LocalName] TEXT);
CREATE TABLE [Studios] ([StudioID] INTEGER PRIMARY KEY AUTOINCREMENT, [StudioName] TEXT, [LocalName] TEXT);
CREATE TABLE [Sources] ([SourceID] INTEGER PRIMARY KEY AUTOINCREMENT, [SourceName] TEXT, [LocalName] TEXT);
CREATE TABLE [Countries] ([CountryID] INTEGER PRIMARY KEY AUTOINCREMENT, [CountryName] TEXT, [LocalName] TEXT);
CREATE TABLE [FilmLists] ([ListID] INTEGER PRIMARY KEY AUTOINCREMENT, [ListName] TEXT, [LocalName] TEXT);
CREATE TABLE [FilmFlags] ([FlagID] INTEGER PRIMARY KEY AUTOINCREMENT, [FlagName] TEXT, [LocalName] TEXT);
CREATE TABLE [DiskTypes] ([DiskTypeID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT, [LocalName] TEXT,
  [DiskCode] TEXT);
CREATE TABLE [PersonLists] ([ListID] INTEGER PRIMARY KEY AUTOINCREMENT, [ListName] TEXT, [LocalName] TEXT);
CREATE TABLE [ActionTypes] ([TypeID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT, [LocalName] TEXT,
  [FAssigns] INT, [FRemoves] INT, [VAssigns] INT, [VRemoves] INT);
CREATE TABLE [SeenPlaces] ([PlaceID] INTEGER PRIMARY KEY AUTOINCREMENT, [PlaceName] TEXT, [LocalName] TEXT, [Info] TEXT);
CREATE TABLE [PhotoPlaces] ([PlaceID] INTEGER PRIMARY KEY AUTOINCREMENT, [PlaceName] TEXT, [LocalName] TEXT, [Info] TEXT);
-- An audio codec's ID is its numeric code, set by the program, so it is no auto-increment.
CREATE TABLE [AudioCodecs] ([CodecID] INTEGER PRIMARY KEY, [CodecName] TEXT, [LocalName] TEXT);
CREATE TABLE [VideoCodecs] ([CodecID] INTEGER PRIMARY KEY AUTOINCREMENT, [CodecName] TEXT, [LocalName] TEXT,
  [PartCode] TEXT);
CREATE TABLE [SoundTypes] ([SoundTypeID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT, [LocalName] TEXT);
CREATE TABLE [MediaTypes] ([TypeID] INTEGER PRIMARY KEY AUTOINCREMENT, [TypeName] TEXT, [LocalName] TEXT);
CREATE TABLE [MediaFlags] ([FlagID] INTEGER PRIMARY KEY AUTOINCREMENT, [FlagName] TEXT, [LocalName] TEXT);
CREATE TABLE [VideoFlags] ([FlagID] INTEGER PRIMARY KEY AUTOINCREMENT, [FlagName] TEXT, [LocalName] TEXT);
CREATE TABLE [VideoLists] ([ListID] INTEGER PRIMARY KEY AUTOINCREMENT, [ListName] TEXT, [LocalName] TEXT);
CREATE TABLE [Languages] ([LanguageID] INTEGER PRIMARY KEY AUTOINCREMENT, [LanguageName] TEXT, [LocalName] TEXT);

-- Images: column 1 the owner (or the place), column 2 the bytes.
CREATE TABLE [Covers] ([CoverID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [Image] BLOB, [FileSize] INT,
  [FileCode] INT);
CREATE TABLE [FShots] ([FShotID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [Image] BLOB, [FileSize] INT,
  [FileCode] INT);
CREATE TABLE [Photos] ([PhotoID] INTEGER PRIMARY KEY AUTOINCREMENT, [PlaceID] INT, [Image] BLOB, [Date] DATETIME,
  [Info] TEXT, [FileSize] INT, [FileCode] INT);

CREATE TABLE [DataSites] ([SiteID] INTEGER PRIMARY KEY AUTOINCREMENT, [SiteName] TEXT, [ShowName] TEXT,
  [SitePath] TEXT, [UniqueID] INT, [UserName] TEXT, [Password] TEXT, [FilmData] INT, [PersonData] INT,
  [Languages] INT, [RequestFlags] INT, [FilmString] TEXT, [FilmSearch] TEXT, [PersonString] TEXT,
  [PersonSearch] TEXT);
-- A root folder's parent is a volume.
CREATE TABLE [Volumes] ([VolumeID] INTEGER PRIMARY KEY AUTOINCREMENT, [VolumeName] TEXT, [DiskTypeID] INT,
  [VolumeLetters] TEXT);
CREATE TABLE [Folders] ([FolderID] INTEGER PRIMARY KEY AUTOINCREMENT, [ParentID] INT, [FolderName] TEXT);
CREATE TABLE [Paths] ([PathID] INTEGER PRIMARY KEY AUTOINCREMENT, [FileName] TEXT, [FolderID] INT);

-- Link tables without an ID of their own.
CREATE TABLE [FilmMade] ([FilmID] INT NOT NULL, [StudioID] INT NOT NULL, PRIMARY KEY ([FilmID], [StudioID]));
CREATE TABLE [FPhotos] ([PhotoID] INT NOT NULL, [FriendID] INT NOT NULL, PRIMARY KEY ([PhotoID], [FriendID]));
CREATE TABLE [PPhotos] ([PhotoID] INT NOT NULL, [PersonID] INT NOT NULL, PRIMARY KEY ([PhotoID], [PersonID]));
CREATE TABLE [PRoles] ([FilmID] INT NOT NULL, [PersonID] INT NOT NULL, [RoleID] INT NOT NULL, [Info] TEXT,
  PRIMARY KEY ([FilmID], [PersonID], [RoleID]));

-- Studio, Actors, Composer, Director, Scenario, Producer, Operator and Others are added in memory.
CREATE TABLE [Films] ([FilmID] INTEGER PRIMARY KEY AUTOINCREMENT, [Original] TEXT, [Alternative] TEXT,
  [LocalTitle] TEXT, [Year] SMALLINT, [Genres] INT, [Countries] INT, [Countriez] INT, [Tags] INT, [Lists] INT,
  [Flags] INT, [Premiere] DATETIME, [LocalDate] DATETIME, [IsAdded] DATETIME, [DVDIssue] DATETIME,
  [BRDIssue] DATETIME, [Production] TEXT, [TotalMoney] TEXT, [LocalMoney] TEXT, [DVDRelease] TEXT,
  [BRDRelease] TEXT, [MeanRating] REAL, [UserRating] REAL, [CoverID] INT, [FShotID] INT, [SiteUrl] TEXT,
  [TrailerUrl] TEXT, [InSite] TEXT, [Seen] BIT, [Short] TEXT, [Plus] TEXT, [Info] TEXT, [Remarks] TEXT);
CREATE TABLE [Persons] ([PersonID] INTEGER PRIMARY KEY AUTOINCREMENT, [FirstName] TEXT, [LastName] TEXT,
  [Alternative] TEXT, [LocalName] TEXT, [BirthPlace] TEXT, [DateOfBirth] DATETIME, [DateOfDeath] DATETIME,
  [CountryID] INT, [PhotoID] INT, [Lists] INT, [SiteUrl] TEXT, [InSite] TEXT, [Filmography] TEXT,
  [Biography] TEXT, [Additional] TEXT, [Remarks] TEXT);
CREATE TABLE [Friends] ([FriendID] INTEGER PRIMARY KEY AUTOINCREMENT, [FirstName] TEXT, [LastName] TEXT,
  [Alternative] TEXT, [DateOfBirth] DATETIME, [DateOfDeath] DATETIME, [CountryID] INT, [PhotoID] INT,
  [HomePhone] TEXT, [MobilePhone] TEXT, [EMail] TEXT, [Address] TEXT, [Additional] TEXT, [Remarks] TEXT);
-- TypeID 1 a film file, 2 a video DVD.
CREATE TABLE [Video] ([VideoID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [PathID] INT, [TypeID] INT,
  [SourceID] INT, [DiskTypeID] INT, [Date] DATETIME, [MediaSize] DECIMAL, [MediaCode] INT, [MediaLength] TEXT,
  [FrameWidth] SMALLINT, [FrameHeight] SMALLINT, [VideoCodecID] INT, [AudioCodecID] INT, [SoundTypeID] INT,
  [Sounds] INT, [Subtitles] INT, [StreamCount] TINYINT, [Channels] TINYINT, [Colors] TINYINT, [Frames] TINYINT,
  [BitSet] TINYINT, [VRate] REAL, [ARate] REAL, [Lists] INT, [Flags] INT, [Info] TEXT, [Plus] TEXT,
  [Remarks] TEXT);
CREATE TABLE [Media] ([MediaID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [VideoID] INT, [PathID] INT,
  [TypeID] INT, [SourceID] INT, [DiskTypeID] INT, [LanguageID] INT, [Date] DATETIME, [MediaSize] DECIMAL,
  [Flags] INT, [Info] TEXT);
CREATE TABLE [Actions] ([ActionID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [VideoID] INT,
  [FriendID] INT, [TypeID] INT, [Date] DATETIME, [Action] TEXT, [FAssigns] INT, [FRemoves] INT, [VAssigns] INT,
  [VRemoves] INT, [Info] TEXT);
CREATE TABLE [FilmSeen] ([SeenID] INTEGER PRIMARY KEY AUTOINCREMENT, [FilmID] INT, [Date] DATETIME,
  [PlaceID] INT, [Info] TEXT);
CREATE TABLE [Tags] ([TagID] INTEGER PRIMARY KEY AUTOINCREMENT, [TagName] TEXT, [ShortName] TEXT);
-- Updates holds the save time of each table, and its one row must exist.
CREATE TABLE [DBInfo] ([InfoID] INT PRIMARY KEY, [Updates] TEXT);

INSERT INTO [DBInfo] ([InfoID]) VALUES (1);
-- Role IDs 1 to 7 follow VideoDatabase.ColumnNames.
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (1, 'Actors', 'Actors');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (2, 'Composer', 'Composer');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (3, 'Director', 'Director');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (4, 'Scenario', 'Scenario');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (5, 'Producer', 'Producer');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (6, 'Operator', 'Operator');
INSERT INTO [Roles] ([RoleID], [RoleName], [LocalName]) VALUES (7, 'Others', 'Others');
-- The codes that FileSystem gives drives, and an unknown code falls back to UF. IDs 4 to 8 and 12 are
-- discs, 9 removable, 12 Blu-ray (MediaBaseItem, VideoDatabase.IsCDRom).
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (1, 'System disk', 'System disk', 'SD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (2, 'Local disk', 'Local disk', 'LD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (3, 'Fixed disk', 'Fixed disk', 'FD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (4, 'CD', 'CD', 'CD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (5, 'DVD', 'DVD', 'DD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (6, 'Video DVD', 'Video DVD', 'VD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (9, 'Removable disk', 'Removable disk', 'RD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (10, 'Network disk', 'Network disk', 'ND');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (11, 'RAM disk', 'RAM disk', 'MD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (12, 'Blu-ray', 'Blu-ray', 'BD');
INSERT INTO [DiskTypes] ([DiskTypeID], [TypeName], [LocalName], [DiskCode]) VALUES (13, 'Unknown', 'Unknown', 'UF');
