/*
 * Holds one channel's settings as a mutable property bag: receive and transmit frequencies and
 * tone codes as strings, and the remaining options as integer codes. Each new instance takes the
 * next value of a static counter shared by all instances as its channel ID. It also takes its
 * default tone text from FormMain.GetLang at construction time, so that text does not follow later
 * language changes. FileTools.save and read handle a subset of these properties, matched by
 * position.
 */
namespace CPS_NoneDisplay.Data
{
    public class DataChannelInfo
    {
        /// <summary>
        /// Shared by every instance and incremented in the constructor. Nothing here resets it, so
        /// IDs keep counting across batches: the 33rd instance created gets ChannelID "33".
        /// </summary>
        public static int counts;
        private string channelID = "";
        private string rxFreq = "";
        private string txFreq = "";
        /// <summary>
        /// These "Off" initializers always run first, and the constructor then replaces both tone
        /// fields with text chosen by language.
        /// </summary>
        private string rxCtsDcs = "Off";
        private string txCtsDcs = "Off";
        private int powerMode = 0;
        /// <summary>
        /// BandWide starts at 1, while every other integer option starts at 0.
        /// </summary>
        private int bandWide = 1;
        private int scanAdd = 0;
        private int autoScan = 0;
        private int optSignal = 0;
        private int pttID = 0;
        private int cepstrum = 0;
        private int escapeNet = 0;
        private int busyLock = 0;
        private int squeryMode = 0;
        private int compand = 0;
        private int scram = 0;
        private int autoCall = 0;
        private int jmpFreq = 0;
        private int detected_code = 0;
        /// <summary>
        /// Held within 0 to 3 by the Detected_Code_Type setter.
        /// </summary>
        private int detected_Code_Type = 0;
        public DataChannelInfo()
        {
            // The counter is incremented before it is used, so the first instance ever created
            // gets ID "1", not "0".
            counts++;
            ChannelID = counts.ToString();
            // Only the exact return value "Chinese" selects the first branch; any other value,
            // including a different spelling or case, falls to the "Off" branch.
            if (FormMain.GetLang() == "Chinese")
            {
                rxCtsDcs = "关";
                txCtsDcs = "关";
            }
            else
            {
                rxCtsDcs = "Off";
                txCtsDcs = "Off";
            }
        }

        private string frequency_measuring_code_1 = "";
        public string Frequency_measuring_code_1
        {
            get { return frequency_measuring_code_1; }
            set { frequency_measuring_code_1 = value; }
        }

        private string frequency_measuring_code_2 = "";
        public string Frequency_measuring_code_2
        {
            get { return frequency_measuring_code_2; }
            set { frequency_measuring_code_2 = value; }
        }
        public int Detected_Code_Type
        {
            get { return detected_Code_Type; }
            set
            {
                // Out-of-range values are ignored without an error, so the previous value is kept.
                // For example, setting 4 on a fresh instance leaves it at 0.
                if (value >= 0 && value <= 3) { detected_Code_Type = value; }
            }
        }

        public int Detected_Code
        {
            get
            {
                return detected_code;
            }
            set
            {
                detected_code = value;
            }
        }

        /// <summary>
        /// Starts as the counter value from the constructor; FileTools.read replaces it with
        /// whatever text the file holds at that attribute position.
        /// </summary>
        public string ChannelID
        {
            get
            {
                return channelID;
            }
            set
            {
                channelID = value;
            }
        }

        /// <summary>
        /// Frequencies are kept as text and written to XML unchanged, so no numeric format or range
        /// is enforced anywhere in this class.
        /// </summary>
        public string RxFreq
        {
            get
            {
                return rxFreq;
            }
            set
            {
                rxFreq = value;
            }
        }

        public string TxFreq
        {
            get
            {
                return txFreq;
            }
            set
            {
                txFreq = value;
            }
        }

        /// <summary>
        /// Holds any text that is assigned, whether the language-dependent default or a value read
        /// from a file.
        /// </summary>
        public string RxCtsDcs
        {
            get
            {
                return rxCtsDcs;
            }
            set
            {
                rxCtsDcs = value;
            }
        }

        public string TxCtsDcs
        {
            get
            {
                return txCtsDcs;
            }
            set
            {
                txCtsDcs = value;
            }
        }

        public int PowerMode
        {
            get
            {
                return powerMode;
            }
            set
            {
                powerMode = value;
            }
        }

        public int BandWide
        {
            get
            {
                return bandWide;
            }
            set
            {
                bandWide = value;
            }
        }

        public int ScanAdd
        {
            get
            {
                return scanAdd;
            }
            set
            {
                scanAdd = value;
            }
        }

        public int AutoScan
        {
            get
            {
                return autoScan;
            }
            set
            {
                autoScan = value;
            }
        }

        public int OptSignal
        {
            get
            {
                return optSignal;
            }
            set
            {
                optSignal = value;
            }
        }

        public int PttID
        {
            get
            {
                return pttID;
            }
            set
            {
                pttID = value;
            }
        }

        public int Cepstrum
        {
            get
            {
                return cepstrum;
            }
            set
            {
                cepstrum = value;
            }
        }

        public int EscapeNet
        {
            get
            {
                return escapeNet;
            }
            set
            {
                escapeNet = value;
            }
        }

        public int BusyLock
        {
            get
            {
                return busyLock;
            }
            set
            {
                busyLock = value;
            }
        }

        public int SqueryMode
        {
            get
            {
                return squeryMode;
            }
            set
            {
                squeryMode = value;
            }
        }

        public int Compand
        {
            get
            {
                return compand;
            }
            set
            {
                compand = value;
            }
        }

        public int Scram
        {
            get
            {
                return scram;
            }
            set
            {
                scram = value;
            }
        }

        public int AutoCall
        {
            get
            {
                return autoCall;
            }
            set
            {
                autoCall = value;
            }
        }

        public int JmpFreq
        {
            get
            {
                return jmpFreq;
            }
            set
            {
                jmpFreq = value;
            }
        }
    }
}
