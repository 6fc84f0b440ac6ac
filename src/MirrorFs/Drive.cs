/*
 * Holds the settings for one mirrored drive: the source path, the drive letter, the mount type,
 * the behaviour flags and the buffer size. XmlSerializer reads and writes the public properties.
 * The running Thread and Dokan objects are marked XmlIgnore, so only the settings are written out.
 */
using System;
using System.Xml.Serialization;

namespace MirrorFs
{
    [Serializable]
    public class Drive
    {
        /// <summary>
        /// Kind of virtual device the drive is mounted as.
        /// </summary>
        public enum Types
        {
            NETWORKSHARE,
            HARDDISK,
            REMOVABLE
        }
        /// <summary>
        /// NonSerialized only affects binary serialization; the XmlIgnore on the matching property
        /// is what keeps this out of XML.
        /// </summary>
        [NonSerialized]
        private System.Threading.Thread thread;

        [NonSerialized]
        private Dokan dokan;

        private string source;

        private char driveLetter;

        private bool readOnly;

        private bool fakeCompression;

        private bool fakeEncryption;

        private bool noIndexing;

        private bool fixedFileAttributes;

        private bool fixedFileTimes;

        private int bufferSize;

        /// <summary>
        /// XmlSerializer runs this initializer, so a stored drive with no Type element loads as
        /// HARDDISK.
        /// </summary>
        private Types type = Types.HARDDISK;

        public bool FixedFileTimes
        {
            get
            {
                return this.fixedFileTimes;
            }
            set
            {
                this.fixedFileTimes = value;
            }
        }

        public bool FixedFileAttributes
        {
            get
            {
                return this.fixedFileAttributes;
            }
            set
            {
                this.fixedFileAttributes = value;
            }
        }

        /// <summary>
        /// Zero is treated as unset. Reading it then falls back to 8192 and stores that value, so
        /// the getter can change state. Negative values are returned as they are.
        /// </summary>
        public int BufferSize
        {
            get
            {
                if (this.bufferSize == 0)
                {
                    this.bufferSize = 8192;
                }
                return this.bufferSize;
            }
            set
            {
                this.bufferSize = value;
            }
        }

        public bool NoIndexing
        {
            get
            {
                return this.noIndexing;
            }
            set
            {
                this.noIndexing = value;
            }
        }

        public bool FakeCompression
        {
            get
            {
                return this.fakeCompression;
            }
            set
            {
                this.fakeCompression = value;
            }
        }

        public bool FakeEncryption
        {
            get
            {
                return this.fakeEncryption;
            }
            set
            {
                this.fakeEncryption = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                this.readOnly = value;
            }
        }

        /// <summary>
        /// Set only while the drive runs; it is not written to XML and is null after loading.
        /// </summary>
        [XmlIgnore]
        public System.Threading.Thread Thread
        {
            get
            {
                return this.thread;
            }
            set
            {
                this.thread = value;
            }
        }

        public Types Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public char DriveLetter
        {
            get
            {
                return this.driveLetter;
            }
            set
            {
                this.driveLetter = value;
            }
        }

        public string Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// Runtime mount object attached to this drive, ignored by XML serialization like Thread.
        /// </summary>
        [XmlIgnore]
        public Dokan Dokan
        {
            get
            {
                return this.dokan;
            }
            set
            {
                this.dokan = value;
            }
        }
    }
}
