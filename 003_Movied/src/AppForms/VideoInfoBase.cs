/*
 * An abstract base for media metadata readers. Subclasses override ReadInfo(BinaryReader), call
 * the base version to clear values and check the stream, and then fill in size, codecs, length and
 * CRC. ReadInfo(string) opens a TypeReader on the path, treats any exception as failure, and
 * always disposes the reader. The codec helpers normalize names using fixed tables, AudioEnum and
 * Database lookups.
 */
using System;
using System.IO;
using System.Text;

    // The base class for reading video meta data
    public abstract class VideoInfo
    {
        /// <summary>
        /// The member names double as audio codec names; CODEC is the fallback that GetAudioCode
        /// returns.
        /// </summary>
        protected enum AudioEnum
        {
            DTS = 0x0008,
            MP3 = 0x0055, // 85
            AC3 = 0x0241, // 577
            AAC = 0x1600, // 5632
            DVM = 0x2000, // 8192
            ADTS = 0x2001, // 8193
            CODEC = 9999
        }

        protected int length, hours, minutes, seconds;
        protected int width, height, audioTag, mediaCRC;
        protected string videoCodec, audioCodec, remarkInfo;
        protected string[] extensions;
        protected bool ignoreExtension;
        protected Stream stream;
        protected string filePath;

        protected BinaryReader reader;

        /// <summary>
        /// Splits the seconds into parts for Length: 3725 gives 1 hour, 2 minutes, 5 seconds, shown
        /// as "01:02:05".
        /// </summary>
        public int PlayingLength
        {
            set
            {
                length = value;
                hours = value / 3600;
                minutes = value / 60 - hours * 60;
                seconds = value % 60;
            }
            get
            {
                return length;
            }
        }

        protected virtual void ClearValues()
        {
            width = 0;
            height = 0;
            audioTag = 0;
            mediaCRC = 0;
            length = 0;
            hours = 0;
            minutes = 0;
            seconds = 0;
            videoCodec = audioCodec = remarkInfo = "";
        }

        public bool IsKindOf(string path)
        {
            // With IgnoreExt set, any path is accepted regardless of its extension.
            return ignoreExtension || Local.IsFileKindOf(path, extensions);
        }

        public bool IgnoreExt
        {
            set { ignoreExtension = value; }
        }

        public int Width
        {
            get { return width; }
        }

        public int Height
        {
            get { return height; }
        }

        public int AudioTag
        {
            get { return audioTag; }
        }

        public int MediaCRC
        {
            get { return mediaCRC; }
        }


        public string Video
        {
            get
            {
                return videoCodec;
            }
        }

        public string Audio
        {
            get
            {
                return audioCodec;
            }
        }

        public string Remark
        {
            get
            {
                return remarkInfo;
            }
        }

        public string Length
        {
            get
            {
                return string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
            }
        }

        protected static string GetString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        protected static string ReadFourCC(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 0, 4);
        }

        protected static string ReadFourCC(int data)
        {
            return data == 0 ? "" : ReadFourCC(BitConverter.GetBytes(data));
        }

        /// <summary>
        /// Computes rate / (times × scale), with a scale of 0 treated as 1; e.g. rate 1000000,
        /// times 40000 and scale 1 give 25. times 0 gives 0.
        /// </summary>
        protected static int GetFPS(long times, double scale, int rate)
        {
            if (times == 0)
            {
                return 0;
            }
            return Convert.ToInt32(rate / (times * (scale != 0.0 ? scale : 1.0)));
        }

        /// <summary>
        /// Computes times × scale / rate, with a scale of 0 treated as 1; times 0 gives 0.
        /// Convert.ToInt32 rounds to the nearest integer.
        /// </summary>
        protected static int GetDuration(double times, long scale, int rate)
        {
            if (times == 0.0)
            {
                return 0;
            }
            return Convert.ToInt32(times * (scale != 0 ? scale : 1) / rate);
        }

        public string Sides
        {
            get
            {
                return width != 0 && height != 0 ? string.Format("{0} x {1}", width, height) : null;
            }
        }

        public virtual bool ReadInfo(BinaryReader reader)
        {
            ClearValues();
            this.reader = reader;
            Stream baseStream = stream = reader.BaseStream;
            // Returns true only for a readable, seekable stream longer than 255 bytes. The reader
            // and stream fields are set even when it returns false.
            return baseStream.CanRead && baseStream.CanSeek && baseStream.Length > 255;
        }

        public bool ReadInfo(string filePath)
        {
            TypeReader reader = null;
            bool success;
            try
            {
                // filePath is stored before reading, so subclasses can see it during ReadInfo.
                success = ReadInfo(reader = new TypeReader(this.filePath = filePath));
            }
            catch
            {
                success = false;
            }
            finally
            {
                Common.Dispose(reader);
            }
            return success;
        }

        protected byte ReadByte()
        {
            return reader.ReadByte();
        }

        protected int ReadInt32()
        {
            return reader.ReadInt32();
        }

        public string GetInfo(string name)
        {
            // Returns "" when the property is missing or its text is "0".
            var res = Reflected.GetProperty(this, name);
            if (res != null)
            {
                string value = res.ToString().Trim();
                if (value != "0")
                {
                    return value;
                }
            }
            return "";
        }

        public virtual bool NewMediaSize
        {
            get { return false; }
        }

        protected void GetStreamCRC()
        {
            // Rewinds the stream and checksums its first 8192 bytes, which leaves the stream
            // position moved.
            stream.Position = 0;
            mediaCRC = Arrays.CalcBytes(reader.ReadBytes(8192), 8192, false);
        }

        /// <summary>
        /// Known aliases are mapped first, e.g. "X264" gives "h264". Anything else is cut to its
        /// first four lower-case characters, e.g. "XVID123" gives "xvid", and is returned if known
        /// is false or the code is recognized. Otherwise, or for empty input, the literal "code" is
        /// returned.
        /// </summary>
        protected static string GetVideoCodec(string code, bool known)
        {
            string[] codes = { "div5", "x264", "x265", "hevc", "mpeg4", "mpeg2", "mpeg1" };
            string[] codecs = { "div4", "h264", "h265", "h265", "mpg4", "mpg2", "mpg1" };
            if (!Common.IsEmpty(code))
            {
                int index = Array.IndexOf(codes, code = code.ToLower());
                if (index >= 0)
                {
                    return codecs[index];
                }
                code = Common.Substring(code, 4);
                if (!known || IsKnownVideoCodec(code))
                {
                    return code;
                }
            }
            return "code";
        }

        protected static bool IsKnownVideoCodec(string code)
        {
            string[] videos = { "div3", "div4", "dx50", "divx", "xvid", "h264", "h265", "mpg1", "mpg2", "mpg4" };
            return code != null && Array.IndexOf(videos, code = code.ToLower()) >= 0 || Database.GetVideoCodec(code) > 0;
        }

        protected static string GetAudioCodec(string code)
        {
            // "MPEG" becomes "MP3"; an AudioEnum name or a code known to the database is returned
            // upper-cased; anything else gives "CODEC".
            return (code = code.ToUpper()) == "MPEG"
                ? "MP3"
                : Array.IndexOf(Enum.GetNames(typeof(AudioEnum)), code) >= 0 || Database.GetAudioCodec(code) > 0 ? code : "CODEC";
        }

        protected static string GetAudioCodec(int audioCode)
        {
            Type et = typeof(AudioEnum);
            string name = Enum.IsDefined(et, audioCode) ? Enum.GetName(et, audioCode) : Database.GetAudioCodec(audioCode);
            return Common.IfEmpty(name, "Unknown");
        }

        protected static int GetAudioCode(string audioCodec)
        {
            try
            {
                // Enum.Parse ignores case here and also accepts numeric text, e.g. "85" gives 85.
                // When parsing fails, the database code is used, or 9999 (the CODEC value) if
                // there is none.
                return (int)Enum.Parse(typeof(AudioEnum), audioCodec, true);
            }
            catch
            {
                int code = Database.GetAudioCodec(audioCodec);
                return code > 0 ? code : 9999;
            }
        }
    }
