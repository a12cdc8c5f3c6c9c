/*
 * Holds DTMF signalling settings as a plain property bag: timing and mode options as integer
 * codes, identity and command words as strings, and eight numbered string slots. No property
 * validates or transforms its value. Each setter stores exactly what it is given, including null
 * or out-of-range numbers, and each getter returns it.
 */
namespace CPS_NoneDisplay.Data
{
    /// <summary>
    /// Has no constructor logic, so a new instance holds only the field initializers below.
    /// </summary>
    public class DataDTMF
    {
        /// <summary>
        /// Every integer option starts at 0. Nothing here limits their range, so any meaning as a
        /// code belongs to the code that reads them.
        /// </summary>
        private int speedSendDtmf = 0;
        private int dtmfPreloadTime = 0;
        private int firstWordTime = 0;
        private int firstWordDelayTime = 0;
        private int sideTone = 0;
        private int remoteKillType = 0;
        private int autoResponse = 0;
        private int callGroupWord = 0;
        private int autoResetTime = 0;
        /// <summary>
        /// The only non-empty string default: a fresh instance already reports IDWord as "123".
        /// </summary>
        private string iDWord = "123";
        /// <summary>
        /// The online, offline and remote kill words start as empty strings, so reading them before
        /// assignment gives "" rather than null.
        /// </summary>
        private string onLineWord = "";
        private string offLineWord = "";
        private string remoteKillWord = "";

        public int SpeedSendDtmf
        {
            get
            {
                return speedSendDtmf;
            }
            set
            {
                speedSendDtmf = value;
            }
        }

        public int DtmfPreloadTime
        {
            get
            {
                return dtmfPreloadTime;
            }
            set
            {
                dtmfPreloadTime = value;
            }
        }

        public int FirstWordTime
        {
            get
            {
                return firstWordTime;
            }
            set
            {
                firstWordTime = value;
            }
        }

        public int FirstWordDelayTime
        {
            get
            {
                return firstWordDelayTime;
            }
            set
            {
                firstWordDelayTime = value;
            }
        }

        public int SideTone
        {
            get
            {
                return sideTone;
            }
            set
            {
                sideTone = value;
            }
        }

        public int RemoteKillType
        {
            get
            {
                return remoteKillType;
            }
            set
            {
                remoteKillType = value;
            }
        }

        public int AutoResponse
        {
            get
            {
                return autoResponse;
            }
            set
            {
                autoResponse = value;
            }
        }

        public int CallGroupWord
        {
            get
            {
                return callGroupWord;
            }
            set
            {
                callGroupWord = value;
            }
        }

        public int AutoResetTime
        {
            get
            {
                return autoResetTime;
            }
            set
            {
                autoResetTime = value;
            }
        }

        /// <summary>
        /// Stored as given, so nothing in this class checks which characters the word contains or
        /// how long it is.
        /// </summary>
        public string IDWord
        {
            get
            {
                return iDWord;
            }
            set
            {
                iDWord = value;
            }
        }

        public string OnLineWord
        {
            get
            {
                return onLineWord;
            }
            set
            {
                onLineWord = value;
            }
        }

        public string OffLineWord
        {
            get
            {
                return offLineWord;
            }
            set
            {
                offLineWord = value;
            }
        }

        public string RemoteKillWord
        {
            get
            {
                return remoteKillWord;
            }
            set
            {
                remoteKillWord = value;
            }
        }

        /// <summary>
        /// These are eight separate slots rather than a collection. Storage1 maps only to storage1,
        /// and so on for each slot. Adding a ninth slot needs a new field and property, and callers
        /// cannot index the slots by number.
        /// </summary>
        private string storage1 = "";
        private string storage2 = "";
        private string storage3 = "";
        private string storage4 = "";
        private string storage5 = "";
        private string storage6 = "";
        private string storage7 = "";
        private string storage8 = "";

        /// <summary>
        /// Each StorageN accessor touches only its own field, so writing one slot never changes
        /// another.
        /// </summary>
        public string Storage1
        {
            get
            {
                return storage1;
            }
            set
            {
                storage1 = value;
            }
        }

        public string Storage2
        {
            get
            {
                return storage2;
            }
            set
            {
                storage2 = value;
            }
        }

        public string Storage3
        {
            get
            {
                return storage3;
            }
            set
            {
                storage3 = value;
            }
        }

        public string Storage4
        {
            get
            {
                return storage4;
            }
            set
            {
                storage4 = value;
            }
        }

        public string Storage5
        {
            get
            {
                return storage5;
            }
            set
            {
                storage5 = value;
            }
        }

        public string Storage6
        {
            get
            {
                return storage6;
            }
            set
            {
                storage6 = value;
            }
        }

        public string Storage7
        {
            get
            {
                return storage7;
            }
            set
            {
                storage7 = value;
            }
        }

        public string Storage8
        {
            get
            {
                return storage8;
            }
            set
            {
                storage8 = value;
            }
        }
    }
}
