/*
 * Holds identifying values for a radio: model and frequency band as integer codes, serial number,
 * software version and embedded text as strings, and a JmpFreq code. Each property stores and
 * returns its value unchanged.
 */
namespace CPS_NoneDisplay.Data
{
    public class DataRadioInfo
    {
        private int model = 0;
        /// <summary>
        /// These strings may hold trailing NUL characters. FileTools.save trims them from
        /// SerialNumber and Embeddedinformation before writing, but not from SoftwareVersion.
        /// </summary>
        private string serialNumber = "";
        private string softwareVersion = "";
        private int frequencyBand = 0;
        private string embeddedinformation = "";
        private int jmpFreq = 0;

        public int Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }

        public string SoftwareVersion
        {
            get
            {
                return softwareVersion;
            }
            set
            {
                softwareVersion = value;
            }
        }

        public int FrequencyBand
        {
            get
            {
                return frequencyBand;
            }
            set
            {
                frequencyBand = value;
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

        public string Embeddedinformation
        {
            get
            {
                return embeddedinformation;
            }
            set
            {
                embeddedinformation = value;
            }
        }
    }
}
