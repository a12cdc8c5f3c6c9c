/*
 * Holds radio-wide settings as a property bag of integer option codes, password and insert
 * strings, and a table of paired measuring-code strings. The constructor is the only logic here:
 * it seeds that table, and every other member stores and returns its value unchanged. Several
 * backing fields are declared below the properties that use them, which C# allows, so look further
 * down for a property's field and its default. FileTools saves and restores only a subset of these
 * members, matched by attribute position.
 */
using System.Collections.Generic;

namespace CPS_NoneDisplay.Data
{
    public class DataSystemInfo
    {
        /// <summary>
        /// Creates keys 0 through 15, each with its own two-element array of empty strings. Lookups
        /// by those keys therefore succeed on a fresh instance, and changing one key's array does
        /// not affect the others.
        /// </summary>
        public DataSystemInfo()
        {
            for (int i = 0; i < 16; i++)
            {
                // Add throws on a duplicate key, which cannot happen here because the dictionary
                // is new and each i is distinct.
                Frequency_Measuring_Code_Table.Add(i,new string[] { "","" });
            }
        }

        private int toT = 0;

        private int testjump = 0;

        private int testmode = 0;

        /// <summary>
        /// The backing field poweronch is declared further down with default 0. FileTools.read
        /// falls back to 1 instead when a file lacks this attribute.
        /// </summary>
        public int PowerOnCh
        {
            get
            {
                return poweronch;
            }
            set
            {
                poweronch = value;
            }
        }

        /// <summary>
        /// Reads standByLed, which is declared below with default 1. FileTools.read falls back to 0
        /// when the attribute is missing.
        /// </summary>
        public int StandByLed
        {
            get
            {
                return standByLed;
            }
            set
            {
                standByLed = value;
            }
        }


        public int Testjump
        {
            get
            {
                return testjump;
            }
            set
            {
                testjump = value;
            }
        }
        /// <summary>
        /// Backed by txTone, declared below with default 0, which is also the fallback
        /// FileTools.read uses.
        /// </summary>
        public int TxTone
        {
            get
            {
                return txTone;
            }
            set
            {
                txTone = value;
            }
        }

        public int Testmode
        {
            get
            {
                return testmode;
            }
            set
            {
                testmode = value;
            }
        }

        /// <summary>
        /// A plain pass-through with no range check, so any int, including a negative one, is
        /// stored.
        /// </summary>
        public int ToT
        {
            get { return toT; }
            set
            {
                toT = value;
            }
        }

        private int tOTAlarm = 0;
        
        private int toTResume = 0;
        
        private int tOTKeyAgain = 0;

        /// <summary>
        /// Unlike several fields in this class, this backing field sits right next to its property.
        /// </summary>
        private int autooff = 0;
        public int AutoOff
        {
            get
            {
                return autooff;
            }
            set
            {
                autooff = value;
            }
        }

        public int TOTAlarm
        {
            get { return tOTAlarm; }
            set
            {
                tOTAlarm = value;
            }
        }

        public int ToTResume
        {
            get { return toTResume; }
            set
            {
                toTResume = value;
            }
        }

        public int TOTKeyAgain
        {
            get { return tOTKeyAgain; }
            set
            {
                tOTKeyAgain = value;
            }
        }
        /// <summary>
        /// The non-zero starting values in this block (5, 2, 1, 4 and the PF defaults) are what a
        /// fresh instance carries until something overwrites them.
        /// </summary>
        private int sql = 5;

        private int jmp = 0;

        private int voxLv = 0;

        private int voxDelay = 0;

        private int save = 2;

        private int beep = 1;

        private int voice = 1;
        
        private int lowBattAlarm = 1;
        
        private int emphasis = 1;
        
        private int tail = 4;
        
        private int pd = 0;

        /// <summary>
        /// Used by StandByLed, PowerOnCh and TxTone, whose properties appear earlier in the class.
        /// </summary>
        private int standByLed = 1;
        
        private int poweronch = 0;

        private int txTone = 0;

        /// <summary>
        /// PF1, PF2 and PF3 each have a Short and a Long code, with defaults of 2/0, 1/5 and 0/0
        /// respectively.
        /// </summary>
        private int pF1Short = 2;
        
        private int pF1Long = 0;
        
        private int pF2Short = 1;
        
        private int pF2Long = 5;
        
        private int pF3Short = 0;
        
        private int pF3Long = 0;

        public int Sql
        {
            get
            {
                return sql;
            }
            set
            {
                sql = value;
            }
        }


        public int Pd
        {
            get
            {
                return pd;
            }
            set
            {
                pd = value;
            }
        }

        public int Jmp
        {
            get
            {
                return jmp;
            }
            set
            {
                jmp = value;
            }
        }

        public int VoxLv
        {
            get
            {
                return voxLv;
            }
            set
            {
                voxLv = value;
            }
        }

        public int VoxDelay
        {
            get
            {
                return voxDelay;
            }
            set
            {
                voxDelay = value;
            }
        }

        public int Save
        {
            get
            {
                return save;
            }
            set
            {
                save = value;
            }
        }

        public int Beep
        {
            get
            {
                return beep;
            }
            set
            {
                beep = value;
            }
        }

        public int Voice
        {
            get
            {
                return voice;
            }
            set
            {
                voice = value;
            }
        }
        
        public int LowBattAlarm
        {
            get
            {
                return lowBattAlarm;
            }
            set
            {
                lowBattAlarm = value;
            }
        }
        
        public int Emphasis
        {
            get
            {
                return emphasis;
            }
            set
            {
                emphasis = value;
            }
        }

        public int Tail
        {
            get
            {
                return tail;
            }
            set
            {
                tail = value;
            }
        }

        public int PF1Short
        {
            get
            {
                return pF1Short;
            }
            set
            {
                pF1Short = value;
            }
        }

        public int PF1Long
        {
            get
            {
                return pF1Long;
            }
            set
            {
                pF1Long = value;
            }
        }

        public int PF2Short
        {
            get
            {
                return pF2Short;
            }
            set
            {
                pF2Short = value;
            }
        }

        public int PF2Long
        {
            get
            {
                return pF2Long;
            }
            set
            {
                pF2Long = value;
            }
        }

        public int PF3Short
        {
            get
            {
                return pF3Short;
            }
            set
            {
                pF3Short = value;
            }
        }

        public int PF3Long
        {
            get
            {
                return pF3Long;
            }
            set
            {
                pF3Long = value;
            }
        }

        private int listForScan = 0;

        public int ListForScan
        {
            get
            {
                return listForScan;
            }
            set
            {
                listForScan = value;
            }
        }

        private int chScanPriorType = 0;

        public int ChScanPriorType
        {
            get
            {
                return chScanPriorType;
            }
            set
            {
                chScanPriorType = value;
            }
        }

        private int priorCh = 0;

        public int PriorCh
        {
            get
            {
                return priorCh;
            }
            set
            {
                priorCh = value;
            }
        }

        private int flyBackA = 0;

        public int FlyBackA
        {
            get
            {
                return flyBackA;
            }
            set
            {
                flyBackA = value;
            }
        }

        private int flyBackB = 0;

        public int FlyBackB
        {
            get
            {
                return flyBackB;
            }
            set
            {
                flyBackB = value;
            }
        }

        /// <summary>
        /// Both region delay times start at 2, while the neighbouring scan options start at 0.
        /// </summary>
        private int rxScanReginDelayTime = 2;

        public int RxScanReginDelayTime
        {
            get
            {
                return rxScanReginDelayTime;
            }
            set
            {
                rxScanReginDelayTime = value;
            }
        }

        private int txScanReginDelayTime = 2;

        public int TxScanReginDelayTime
        {
            get
            {
                return txScanReginDelayTime;
            }
            set
            {
                txScanReginDelayTime = value;
            }
        }

        private int scanReturnType = 0;

        public int ScanReturnType
        {
            get
            {
                return scanReturnType;
            }
            set
            {
                scanReturnType = value;
            }
        }

        /// <summary>
        /// Exposed through the Scanmode property further below.
        /// </summary>
        private int scanmode = 0;
        private string insertInfo="";

        public string InsertInfo
        {
            get
            {
                return insertInfo;
            }
            set
            {
                insertInfo = value;
            }
        }

        /// <summary>
        /// Password strings start empty. FileTools.save trims trailing NUL characters from
        /// ProgramPwd before writing, but this setter keeps whatever is assigned.
        /// </summary>
        private string programPwd="";

        public string ProgramPwd
        {
            get
            {
                return programPwd;
            }
            set
            {
                programPwd = value;
            }
        }

        public int Scanmode
        {
            get
            {
                return scanmode;
            }
            set
            {
                scanmode = value;
            }
        }
        private string optPwd = "";

        public string OptPwd
        {
            get
            {
                return optPwd;
            }
            set
            {
                optPwd = value;
            }
        }

        /// <summary>
        /// Starts empty here and is filled by the constructor. This works because C# runs field
        /// initializers before the constructor body, so the dictionary already exists when Add is
        /// called.
        /// </summary>
        private Dictionary<int, string[]> frequency_Measuring_Code_Table = new Dictionary<int, string[]>();
        public Dictionary<int, string[]> Frequency_Measuring_Code_Table
        {
            get => frequency_Measuring_Code_Table;
            // Assigning a new dictionary drops the seeded table, so keys 0 to 15 exist afterwards
            // only if the replacement contains them.
            set => frequency_Measuring_Code_Table = value;
        }
    }
}
