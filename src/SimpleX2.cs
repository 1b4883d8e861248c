/*
 * Reads and writes the registers of one device through a Modbus link that connect() creates. Each
 * Get method reads a fixed block (device info: 50 holding registers from 0; factory constants: 34
 * from 0xC8; user constants: 18 from 0x38; measurements: 7 input registers from 11) and decodes it
 * into this object's fields. Each Set method stores its arguments in those same fields and encodes
 * them back into the block. Device and factory writes are wrapped in CMD_SERVICE and CMD_NORMAL
 * commands. Factory and user writes first reread their block, so registers they do not set go back
 * unchanged. Strings use two characters per register with the low byte first, and floats use two
 * registers with the high word first.
 */
using System;
using System.Text;
using System.IO.Ports;




/* Для работы с классом нужно:
    1. Создать экземпляр класса 
    2. Вызвать connect()
    3. Далее, можно вызывать функции :
    GetInfoDevice()
    SetDeviceData(uint _SerialNumber, ushort _AddressHart, ushort _AddressModbus, UInt32 _WorkTime, string _ShortTag,
        string _LongTag, string _Description, ushort _Datemake, string _Password)*/
namespace WindowsFormsApp1
{
    /// <summary>
    /// The decoded values serialize with the object, but the modbus field is NonSerialized. A
    /// deserialized instance therefore has no link and must call connect() before any device call.
    /// </summary>
    [Serializable]
    public class SimpleX2
    {
        /// <summary>
        /// Command codes that SetCMD writes to register 69. Inside this class, only CMD_SERVICE and
        /// CMD_NORMAL are sent: they wrap the device-info and factory writes.
        /// </summary>
        public const ushort CMD_NORMAL = 0x00;
        public const ushort CMD_RESET = 0x5677;
        public const ushort CMD_RESET_FACTORY = 0x26C3;
        public const ushort CMD_RESET_DEFAULT = 0x6783;
        public const ushort CMD_SERVICE = 0x414;
        public const ushort CMD_TEST_CURRENT = 0x5555;
        public const ushort CMD_UNCONTROL_CALIBR = 0xCA10;
        public const ushort CMD_CALIBR_ZERO = 0xF099;
        public const ushort CMD_CALIBR_RANGE = 0xF199;


        /// <summary>
        /// Sensor type codes. TypeSensor holds the raw register 0 of the factory block, and no code
        /// here compares it against these constants.
        /// </summary>
        public const ushort SENSOR_NONE = 0x00;
        public const ushort SENSOR_MIPEX = 0x01;
        public const ushort SENSOR_EC = 0x02;
        public const ushort SENSOR_O2 = 0x03;
        public const ushort SENSOR_EC_LMP = 0x04;



        /// <summary>
        /// portName, interfaceConnect and addressSlave come only from the three-argument
        /// constructor and are read by connect(). The parameterless constructor leaves them as
        /// null, 0 and 0, so connect() would then take the Modbus branch with a null port name.
        /// </summary>
        private string portName;
        private int interfaceConnect;
        /// <summary>
        /// The Modbus branch (interface 0) is the only one in connect() that creates a link;
        /// HART_INTERFACE (1) reaches a branch that does nothing.
        /// </summary>
        private const int MODBUS_INTERFACE = 0;
        private const int HART_INTERFACE = 1;

        /// <summary>
        /// Set by connect() and cleared by disconnect(). The read and write methods never check it,
        /// so callers must check it themselves before talking to the device.
        /// </summary>
        private Boolean connected = false;
        public bool Connected
        {
            get { return connected; }
            set { connected = value; }
        }
        /// <summary>
        /// Slave address handed to the Modbus constructor in connect(). It is separate from
        /// AddressModbus, which is the value decoded from register 6 of the device block.
        /// </summary>
        private byte addressSlave;

        //********************************************INFO DEVICKE*****************************************************************************

        //1.	0x00	ID
        private ushort deviceID = 0x00;
        public ushort DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }
        //2.	0x01	SN1
        //3.	0x02	SN2
        private UInt32 serialNumber = 0x00;
        public UInt32 SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        //4.	0x03	HardVersion
        private ushort hardVersion = 0x00;

        //5.	0x04	SoftVersion
        private ushort softVersion = 0x00;

        /// <summary>
        /// The high byte is the major number and the low byte the minor number, zero-padded to two
        /// digits. For example, 0x0105 gives "1.05" and 0x020A gives "2.10"; a low byte above 99
        /// gives three digits, as in 0x01FF → "1.255".
        /// </summary>
        public string HardVersion
        {
            get
            {
                string str1 = System.Convert.ToString((hardVersion >> 8) & 0xFF);
                string str2 = System.Convert.ToString((hardVersion & 0xFF));
                if (str2.Length < 2) str2 = "0" + str2;
                return str1 + "." + str2;
            }
        }

        /// <summary>
        /// Formats softVersion the same way as HardVersion, e.g. 0x0300 → "3.00". Neither version
        /// has a setter: both are filled only by ConvertInfoDevice from registers 3 and 4.
        /// </summary>
        public string SoftVersion
        {
            get
            {
                string str1 = System.Convert.ToString((softVersion >> 8) & 0xFF);
                string str2 = System.Convert.ToString((softVersion & 0xFF));
                if (str2.Length < 2) str2 = "0" + str2;
                return str1 + "." + str2;
            }
        }
        //6.	0x05	AddressHart
        private ushort addressHart = 0x00;
        public ushort AddressHart
        {
            get { return addressHart; }
            set { addressHart = value; }
        }
        //7.	0x06	AddressModbus
        private ushort addressModbus = 0x00;
        public ushort AddressModbus
        {
            get { return addressModbus; }
            set { addressModbus = value; }
        }
        //8.	0x07	Options=0x00
        private ushort options = 0x00;

        //9-10.	0x08-0x09	WorkTime
        private UInt32 workTime = 0x00;
        public UInt32 WorkTime
        {
            get { return workTime; }
            set { workTime = value; }
        }
        //11-14.	0x0A-0x0D	ShortTag
        private string shortTag = "";
        public string ShortTag
        {
            get { return shortTag; }
            set { shortTag = value; }
        }
        //LongTag
        private string longTag = "";
        public string LongTag
        {
            get { return longTag; }
            set { longTag = value; }
        }
        //Description
        private string description = "";
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        //0x2E	Data_make
        private ushort date_make = 0x00;
        public ushort Date_make
        {
            get { return date_make; }
            set { date_make = value; }
        }
        //Password
        private string password = "";
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        //TypeSensor
        private ushort typeSensor = 0x00;
        public ushort TypeSensor
        {
            get { return typeSensor; }
            set { typeSensor = value; }
        }
        //GazFormula
        private string formulaGaza = "";
        public string FormulaGaza
        {
            get { return formulaGaza; }
            set { formulaGaza = value; }
        }

        //Factory_AD_0
        private UInt16 factoryADC0 = 0x00;
        public UInt16 FactoryADC0
        {
            get { return factoryADC0; }
            set { factoryADC0 = value; }
        }
        //Factory_AD_Range
        private short factoryADCrange = 0x00;
        /// <summary>
        /// Signed view of register 16 of the factory block, so a raw 0xFFFF reads as -1. The write
        /// path casts it back to ushort, which gives the same bits.
        /// </summary>
        public short FactoryADCrange
        {
            get { return factoryADCrange; }
            set { factoryADCrange = value; }
        }

        //Factory_TypeLevel1, Factory_TypeLevel2
        private UInt16 factoryTypeLevel1 = 0x00;
        /// <summary>
        /// FactoryTypeLevel1 and FactoryTypeLevel2 share register 17 of the factory block. Level 1
        /// is the low byte and level 2 the high byte, so 0x0201 gives 1 and 2.
        /// </summary>
        public UInt16 FactoryTypeLevel1
        {
            get { return factoryTypeLevel1; }
            set { factoryTypeLevel1 = value; }
        }

        private UInt16 factoryTypeLevel2 = 0x00;
        public UInt16 FactoryTypeLevel2
        {
            get { return factoryTypeLevel2; }
            set { factoryTypeLevel2 = value; }
        }

        //Factory_Level1
        private UInt16 factoryLevel1 = 0x00;
        public UInt16 FactoryLevel1
        {
            get { return factoryLevel1; }
            set { factoryLevel1 = value; }
        }
        //Factory_Level2
        private UInt16 factoryLevel2 = 0x00;
        public UInt16 FactoryLevel2
        {
            get { return factoryLevel2; }
            set { factoryLevel2 = value; }
        }
        //Factory_Gister
        private UInt16 factoryGister = 0x00;
        public UInt16 FactoryGister
        {
            get { return factoryGister; }
            set { factoryGister = value; }
        }
        //Factory_DeadLevel
        private UInt16 factoryDeadLevel = 0x00;
        public UInt16 FactoryDeadLevel
        {
            get { return factoryDeadLevel; }
            set { factoryDeadLevel = value; }
        }
        //Factory_Concentration
        private float factoryConcVOL = 0x00;
        /// <summary>
        /// The three concentration floats come from register pairs 25–26, 27–28 and 29–30 of the
        /// factory block, with the high word first.
        /// </summary>
        public float FactoryConcVOL
        {
            get { return factoryConcVOL; }
            set { factoryConcVOL = value; }
        }
        private float factoryConcPPM = 0x00;
        public float FactoryConcPPM
        {
            get { return factoryConcPPM; }
            set { factoryConcPPM = value; }
        }
        private float factoryConcMASS = 0x00;
        public float FactoryConcMASS
        {
            get { return factoryConcMASS; }
            set { factoryConcMASS = value; }
        }
        //Factory_MolarMass
        private ushort factoryMolarMass = 0x00;
        public ushort FactoryMolarMass
        {
            get { return factoryMolarMass; }
            set { factoryMolarMass = value; }
        }
        //Factory_DiscretVOL
        private ushort factoryDiscretVOL = 0x00;
        public ushort FactoryDiscretVOL
        {
            get { return factoryDiscretVOL; }
            set { factoryDiscretVOL = value; }
        }
        //Factory_UnitMeasure
        private ushort factoryUnitMeasure = 0x00;
        public ushort FactoryUnitMeasure
        {
            get { return factoryUnitMeasure; }
            set { factoryUnitMeasure = value; }
        }
        //Factory_Unit
        private ushort factoryUnit = 0x00;
        public ushort FactoryUnit
        {
            get { return factoryUnit; }
            set { factoryUnit = value; }
        }
        //CalibrRange
        private float factoryCalibrRange = 0x00;
        /// <summary>
        /// Filled from two places: factory registers 23–24 in ConvertInfoFactory(registers), and
        /// user registers 14–15 in both ConvertInfoUser methods. It holds whichever of these ran
        /// last.
        /// </summary>
        public float FactoryCalibrRange
        {
            get { return factoryCalibrRange; }
            set { factoryCalibrRange = value; }
        }

        //Factory_Filter
        private float factoryFilter = 0x00;
        /// <summary>
        /// Stored on the device in hundredths in factory register 31, so the float keeps at most
        /// two decimals after a round trip.
        /// </summary>
        public float FactoryFilter
        {
            get { return factoryFilter; }
            set { factoryFilter = value; }
        }

        //Нензвестный регистр, LMP1
        private ushort LMP_params_1 = 0x00;
        /// <summary>
        /// Wraps the field LMP_params_1 (factory register 32); LMP_params_21 likewise wraps
        /// LMP_params_2 (register 33). The factory write path sends _LMP1 and _LMP2 straight into
        /// the block without storing them in these fields.
        /// </summary>
        public ushort LMP_params_11
        {
            get { return LMP_params_1; }
            set { LMP_params_1 = value; }
        }

        //Нензвестный регистр, LMP2
        private ushort LMP_params_2 = 0x00;
        public ushort LMP_params_21
        {
            get { return LMP_params_2; }
            set { LMP_params_2 = value; }
        }

        //**************************************INFO USER SETTINGS***********************************************************
        //1	0x00	UserADC0
        private ushort userADC0 = 0x00;
        public ushort UserADC0
        {
            get { return userADC0; }
            set { userADC0 = value; }
        }
        //2	0x01	UserADCrange
        private short userADCrange = 0x00;
        /// <summary>
        /// Signed view of user register 1, cast the same way as FactoryADCrange.
        /// </summary>
        public short UserADCrange
        {
            get { return userADCrange; }
            set { userADCrange = value; }
        }
        //UserTypeLevel1, UserTypeLevel2
        private ushort userTypeLevel1 = 0x00;
        /// <summary>
        /// UserTypeLevel1 and UserTypeLevel2 share user register 2, with the low byte for level 1
        /// and the high byte for level 2, exactly as in the factory block.
        /// </summary>
        public ushort UserTypeLevel1
        {
            get { return userTypeLevel1; }
            set { userTypeLevel1 = value; }
        }

        private ushort userTypeLevel2 = 0x00;
        public ushort UserTypeLevel2
        {
            get { return userTypeLevel2; }
            set { userTypeLevel2 = value; }
        }

        //UserLevel1
        private ushort userLevel1 = 0x00;
        public ushort UserLevel1
        {
            get { return userLevel1; }
            set { userLevel1 = value; }
        }
        //UserLevel2
        private ushort userLevel2 = 0x00;
        public ushort UserLevel2
        {
            get { return userLevel2; }
            set { userLevel2 = value; }
        }
        //UserGister
        private ushort userGister = 0x00;
        public ushort UserGister
        {
            get { return userGister; }
            set { userGister = value; }
        }
        //UserDeadLevel
        private ushort userDeadLevel = 0x00;
        public ushort UserDeadLevel
        {
            get { return userDeadLevel; }
            set { userDeadLevel = value; }
        }
        //12	0x0B	UserTimeWarming
        private ushort userTimeWarming = 0x00;
        public ushort UserTimeWarming
        {
            get { return userTimeWarming; }
            set { userTimeWarming = value; }
        }
        //10	0x09	UserUnit
        private ushort userUnit = 0x00;
        public ushort UserUnit
        {
            get { return userUnit; }
            set { userUnit = value; }
        }

        //UserMeasRange
        private float userMeasRange = 0x00;
        /// <summary>
        /// Float taken from user registers 16–17, high word first.
        /// </summary>
        public float UserMeasRange
        {
            get { return userMeasRange; }
            set { userMeasRange = value; }
        }
        //******************************************MEASUREMENT****************************************************************
        //1	0x00	MeasADC
        private UInt16 measADC = 0x00;
        public UInt16 MeasADC
        {
            get { return measADC; }
            set { measADC = value; }
        }
        //2	0x01	MeасTemp
        private UInt16 measTemp = 0x00;
        public UInt16 MeasTemp
        {
            get { return measTemp; }
            set { measTemp = value; }
        }
        //3-4	0x02 - 0x03	MeasResult
        private float measResultDisplay = 0x00;
        /// <summary>
        /// Float from measurement registers 2–3 (input registers 13–14). MeasResult below comes
        /// from registers 4–5 in the same way.
        /// </summary>
        public float MeasResultDisplay
        {
            get { return measResultDisplay; }
            set { measResultDisplay = value; }
        }
        //5-6	0x04 - 0x05	LMP_MeasResult
        private float measResult = 0x00;
        public float MeasResult
        {
            get { return measResult; }
            set { measResult = value; }
        }
        //7	0x06 MeasCurrent
        private UInt16 measCurrent = 0x00;
        public UInt16 MeasCurrent
        {
            get { return measCurrent; }
            set { measCurrent = value; }
        }

        /// <summary>
        /// Copied once, when the object is constructed; later changes to the setting do not reach
        /// an existing instance.
        /// </summary>
        public bool admin = Program.Settings.SERVICE_MODE;


        /// <summary>
        /// Every device call goes through this link. Setting it replaces the link for all later
        /// calls, and connect() on the Modbus interface creates a new one over it.
        /// </summary>
        internal Modbus Modbus { get => modbus; set => modbus = value; }
        [NonSerialized]
        private Modbus modbus;

        /// <summary>
        /// Leaves port, interface and address at their defaults; the Modbus property must be set,
        /// or connect() called, before any read or write.
        /// </summary>
        public SimpleX2() { }

        /// <summary>
        /// Only stores the parameters; no port is opened until connect().
        /// </summary>
        public SimpleX2(string portName, int indexInterface, byte address)
        {
            this.portName = portName;
            this.interfaceConnect = indexInterface;
            this.addressSlave = address;
        }

        /// <summary>
        /// Returns true only when interface 0 was chosen and Modbus.connect() reported success. For
        /// any other interface it returns false, leaves connected as it was and creates no link, so
        /// every device call would then hit a null modbus.
        /// </summary>
        public bool connect()
        {
            bool returnCode = false;
            switch (interfaceConnect)
            {
                case MODBUS_INTERFACE:
                    modbus = new Modbus(portName, addressSlave);
                    // The result of Modbus.connect() is stored in connected, so a failed attempt
                    // sets connected to false even if it was true before.
                    connected = modbus.connect();
                    if (connected == true)
                    {
                        returnCode = true;
                    }
                    break;
                // No link is made here, so returnCode stays false.
                case HART_INTERFACE:
                    break;
                default:
                    break;
            }
            return returnCode;
        }

        //конвертируем из формата устройства во внутренние параметры
        private void ConvertInfoDevice(ushort[] registers)
        {
            // Expects at least 50 registers (indexes 0 to 49), as read by GetInfoDevice. Registers
            // 7 and 47 are not decoded.
            DeviceID = registers[0];
            // Register 1 is the high word and register 2 the low word. For example, 0x0001 and
            // 0x86A0 give 0x000186A0 = 100000.
            SerialNumber = ((uint)registers[1] << 16) + registers[2];
            hardVersion = registers[3];
            softVersion = registers[4];
            AddressHart = registers[5];
            AddressModbus = registers[6];
            // Same high-then-low layout as the serial number, using registers 8 and 9.
            WorkTime = ((uint)registers[8] << 16) + registers[9];

            // Each string is rebuilt from scratch with two characters per register. The result
            // always has fixed length: 8 for the short tag, 32 for the long tag and description,
            // and 4 for the password. Zero bytes are kept as '\0' characters, not trimmed.
            shortTag = "";
            for (int i = 10; i < 10 + 4; i++)
            {
                // The low byte is the first character and the high byte the second. For example,
                // register 0x4241 decodes to "AB".
                shortTag += (System.Convert.ToChar(registers[i] & 0xFF)).ToString();
                shortTag += (System.Convert.ToChar(registers[i] >> 8)).ToString();
            }
            longTag = "";
            for (int i = 14; i < 14 + 16; i++)
            {
                longTag += (System.Convert.ToChar(registers[i] & 0xFF)).ToString();
                longTag += (System.Convert.ToChar(registers[i] >> 8)).ToString();
            }
            description = "";
            for (int i = 30; i < 30 + 16; i++)
            {
                description += (System.Convert.ToChar(registers[i] & 0xFF)).ToString();
                description += (System.Convert.ToChar(registers[i] >> 8)).ToString();
            }
            // Register 46 holds the manufacturing date word. Register 47 is skipped, and the
            // password follows at 48–49.
            date_make = registers[46];
            password = "";
            for (int i = 48; i < 48 + 2; i++)
            {
                password += (System.Convert.ToChar(registers[i] & 0xFF)).ToString();
                password += (System.Convert.ToChar(registers[i] >> 8)).ToString();
            }
        }

        //конвертируем из внутренних параметров во внешний формат
        private ushort[] ConvertInfoDevice(UInt32 _SerialNumber, ushort _AddressHart, ushort _AddressModbus, UInt32 _WorkTime, string _ShortTag,
            string _LongTag, string _Description, ushort _Date_make, string _Password)
        {
            // Holds 56 registers, while GetInfoDevice reads 50. Any index not set below (47, and
            // 50 to 55) is sent as zero, as are the unused tail registers of a short string.
            ushort[] arr = new ushort[56];

            // The fields are updated before encoding, so this object shows the new values even if
            // the following write fails.
            SerialNumber = _SerialNumber;
            AddressHart = _AddressHart;
            AddressModbus = _AddressModbus;
            WorkTime = _WorkTime;
            ShortTag = _ShortTag;
            LongTag = _LongTag;
            Description = _Description;
            Date_make = _Date_make;
            Password = _Password;

            // DeviceID and the two versions come from the last GetInfoDevice. Without a prior
            // read, they are sent as zero.
            arr[0] = this.DeviceID;
            arr[1] = (ushort)(this.SerialNumber >> 16);
            arr[2] = (ushort)(this.SerialNumber);
            arr[3] = this.hardVersion;
            arr[4] = this.softVersion;
            arr[5] = this.AddressHart;
            arr[6] = this.AddressModbus;
            // No code assigns options, so register 7 is always written as 0.
            arr[7] = this.options;
            arr[8] = (ushort)(this.WorkTime >> 16);
            arr[9] = (ushort)(this.WorkTime);

            // An odd-length string gets a trailing '\0' so the last character gets a register.
            // This also changes the stored property, so ShortTag afterwards ends in '\0'.
            if ((ShortTag.Length % 2) == 1) ShortTag = ShortTag + ('\0');
            // Like the formula, each field is cut to its registers: 4 for the short tag, 16 for the
            // long tag and the description, 2 for the password.
            for (int i = 0; i < (ShortTag.Length) / 2 && i < 4; i++)
            {
                // This is the reverse of the decode. For "AB", 'B' (0x42) goes to the high byte
                // and 'A' (0x41) to the low byte, giving 0x4241.
                arr[10 + i] = (ushort)((ShortTag[i * 2 + 1] << 8) + ShortTag[i * 2]);
            }
            if ((LongTag.Length % 2) == 1) LongTag = LongTag + ('\0');
            for (int i = 0; i < (LongTag.Length) / 2 && i < 16; i++)
            {
                arr[14 + i] = (ushort)((LongTag[i * 2 + 1] << 8) + LongTag[i * 2]);
            }
            if ((Description.Length % 2) == 1) Description = Description + ('\0');
            for (int i = 0; i < (Description.Length) / 2 && i < 16; i++)
            {
                arr[30 + i] = (ushort)((Description[i * 2 + 1] << 8) + Description[i * 2]);
            }

            // Date_make goes to register 46, matching the read side.
            arr[46] = this.Date_make;

            if ((Password.Length % 2) == 1) Password = Password + ('\0');
            for (int i = 0; i < (Password.Length) / 2 && i < 2; i++)
            {
                arr[48 + i] = (ushort)((Password[i * 2 + 1] << 8) + Password[i * 2]);
            }
            return arr;
        }


        /// <summary>
        /// Expects the 34-register factory block, indexes 0 to 33. Registers 4 to 7, 11, 13, 14 and
        /// 20 are not decoded.
        /// </summary>
        private void ConvertInfoFactory(ushort[] registers)
        {
            typeSensor = registers[0];

            formulaGaza = "";
            // Registers 1 to 3 hold six formula characters, low byte first. Unused positions come
            // back as '\0', so the string is always 6 characters long.
            for (int i = 1; i < 4; i++)
            {
                formulaGaza += (System.Convert.ToChar(registers[i] & 0xFF)).ToString();
                formulaGaza += (System.Convert.ToChar(registers[i] >> 8)).ToString();
            }

            factoryMolarMass = registers[8];
            factoryUnitMeasure = registers[9];
            factoryUnit = registers[10];
            factoryDiscretVOL = registers[12];
            factoryADC0 = registers[15];
            factoryADCrange = (short)(registers[16]);
            // Splits register 17 into two byte-sized type codes; the write side rebuilds it as
            // level1 + (level2 << 8).
            factoryTypeLevel1 = (ushort)(registers[17] & 0xFF);
            factoryTypeLevel2 = (ushort)(registers[17] >> 8);
            factoryLevel1 = registers[18];
            factoryLevel2 = registers[19];
            factoryGister = registers[21];
            factoryDeadLevel = registers[22];

            // Joins the high and low words into the 32-bit float bit pattern. GetBytes and
            // ToSingle use the same host byte order, so the bits pass through unchanged. For
            // example, 0x3F80 and 0x0000 give 1.0f.
            uint tempUInt32 = ((uint)registers[23] << 16) + registers[24];
            Byte[] tempByte = BitConverter.GetBytes(tempUInt32);
            factoryCalibrRange = BitConverter.ToSingle(tempByte, 0);

            tempUInt32 = ((uint)registers[25] << 16) + registers[26];
            tempByte = BitConverter.GetBytes(tempUInt32);
            factoryConcVOL = BitConverter.ToSingle(tempByte, 0);

            tempUInt32 = ((uint)registers[27] << 16) + registers[28];
            tempByte = BitConverter.GetBytes(tempUInt32);
            factoryConcPPM = BitConverter.ToSingle(tempByte, 0);

            tempUInt32 = ((uint)registers[29] << 16) + registers[30];
            tempByte = BitConverter.GetBytes(tempUInt32);
            factoryConcMASS = BitConverter.ToSingle(tempByte, 0);

            // The filter is stored in hundredths, so register value 150 means 1.5. The write below
            // multiplies by 100 and rounds, so 0.29f, which is a little under 0.29, is sent as 29.
            factoryFilter = (float)(registers[31] / 100.0);

            // Raw register values, kept without conversion.
            LMP_params_1 = registers[32];
            LMP_params_2 = registers[33];

        }

        /// <summary>
        /// data is the block read from the device, changed in place and returned. Registers this
        /// method does not set (4 to 7, 11, 13, 14, 20, 23, 24) are written back unchanged. It must
        /// not be null, which happens when GetInfoFactory fails.
        /// </summary>
        private ushort[] ConvertInfoFactory(ushort[] data, ushort _typeSensor, string _formulaGaza,
            ushort _factoryADC0, short _factoryADCrange, ushort _factoryTypeLevel12, ushort _factoryLevel1, ushort _factoryLevel2,
            ushort _factoryGister, ushort _factoryDeadLevel, ushort _factoryUnitMeasure, ushort _factoryUnit,
            float _factoryConcVOL, float _factoryConcPPM, float _factoryConcMASS, ushort _factoryMolarMass, ushort _factoryDiscretVOL, float _factoryFilter,
            ushort _LMP1, ushort _LMP2)
        {
            // As in the device write, the fields take the new values first, and the block is then
            // filled from those fields.
            typeSensor = _typeSensor;
            formulaGaza = _formulaGaza;

            factoryADC0 = _factoryADC0;
            factoryADCrange = _factoryADCrange;
            factoryTypeLevel1 = (ushort)(_factoryTypeLevel12 & 0xFF);
            factoryTypeLevel2 = (ushort)(_factoryTypeLevel12 >> 8);
            factoryLevel1 = _factoryLevel1;
            factoryLevel2 = _factoryLevel2;
            factoryGister = _factoryGister;
            factoryDeadLevel = _factoryDeadLevel;

            factoryUnitMeasure = _factoryUnitMeasure;
            factoryUnit = _factoryUnit;
            factoryConcVOL = _factoryConcVOL;
            factoryConcPPM = _factoryConcPPM;
            factoryConcMASS = _factoryConcMASS;
            factoryMolarMass = _factoryMolarMass;
            factoryDiscretVOL = _factoryDiscretVOL;
            factoryFilter = _factoryFilter;

            data[0] = typeSensor;

            // The six-character buffer starts as zeros. A formula shorter than six characters is
            // padded with '\0', and characters beyond the sixth are dropped.
            char[] charFormulaGaz = new char[6];

            for (int i = 0; i < formulaGaza.Length && i < charFormulaGaz.Length; i++)
            {
                charFormulaGaz[i] = formulaGaza[i];
            }

            // Packs characters 1 and 0 into one register, with character 1 in the high byte. For
            // "CH4": data[1] = ('H' << 8) + 'C', data[2] = 0x0000 + '4', and data[3] = 0.
            data[1] = charFormulaGaz[1];
            data[1] = (ushort)(data[1] << 8);
            data[1] = (ushort)(data[1] + charFormulaGaz[0]);

            data[2] = charFormulaGaz[3];
            data[2] = (ushort)(data[2] << 8);
            data[2] = (ushort)(data[2] + charFormulaGaz[2]);

            data[3] = charFormulaGaz[5];
            data[3] = (ushort)(data[3] << 8);
            data[3] = (ushort)(data[3] + charFormulaGaz[4]);

            data[8] = factoryMolarMass;
            data[9] = factoryUnitMeasure;
            data[10] = factoryUnit;
            data[12] = factoryDiscretVOL;
            data[15] = factoryADC0;
            data[16] = (ushort)(factoryADCrange);
            // Rebuilds register 17 from the two type bytes; a value above 0xFF in either byte
            // would spill past its eight bits.
            data[17] = (ushort)(factoryTypeLevel1 + (factoryTypeLevel2 << 8));
            data[18] = factoryLevel1;
            data[19] = factoryLevel2;
            data[21] = factoryGister;
            data[22] = factoryDeadLevel;
            Byte[] cnv;
            // Bytes 2–3 of the float become the high-word register and bytes 0–1 the low word. For
            // example, 1.0f gives data[25] = 0x3F80 and data[26] = 0x0000.
            cnv = BitConverter.GetBytes(factoryConcVOL);
            data[25] = BitConverter.ToUInt16(cnv, 2);
            data[26] = BitConverter.ToUInt16(cnv, 0);

            cnv = BitConverter.GetBytes(factoryConcPPM);
            data[27] = BitConverter.ToUInt16(cnv, 2);
            data[28] = BitConverter.ToUInt16(cnv, 0);

            cnv = BitConverter.GetBytes(factoryConcMASS);
            data[29] = BitConverter.ToUInt16(cnv, 2);
            data[30] = BitConverter.ToUInt16(cnv, 0);

            data[31] = (ushort)Math.Round(factoryFilter * 100.0);

            // These values go only into the block; the fields LMP_params_1 and LMP_params_2 keep
            // what the last factory read stored.
            data[32] = _LMP1;
            data[33] = _LMP2;

            return data;
        }

        /// <summary>
        /// Expects the 18-register user block, indexes 0 to 17. Registers 5, 8, 10, 12 and 13 are
        /// not decoded.
        /// </summary>
        private void ConvertInfoUser(ushort[] registers)
        {
            userADC0 = registers[0];
            userADCrange = (short)(registers[1]);
            userTypeLevel1 = (ushort)(registers[2] & 0xFF);
            userTypeLevel2 = (ushort)(registers[2] >> 8);
            userLevel1 = registers[3];
            userLevel2 = registers[4];
            userGister = registers[6];
            userDeadLevel = registers[7];
            userUnit = registers[9];
            userTimeWarming = registers[11];

            // User registers 14–15 are stored into factoryCalibrRange. This overwrites the value
            // taken from factory registers 23–24.
            uint tempUInt32 = ((uint)registers[14] << 16) + registers[15];
            Byte[] tempByte = BitConverter.GetBytes(tempUInt32);
            factoryCalibrRange = BitConverter.ToSingle(tempByte, 0);

            tempUInt32 = ((uint)registers[16] << 16) + registers[17];
            tempByte = BitConverter.GetBytes(tempUInt32);
            userMeasRange = BitConverter.ToSingle(tempByte, 0);
        }

        /// <summary>
        /// data is the block just read by GetInfoUser. It is changed in place, so registers not set
        /// here (5, 8, 10, 12, 13) are written back unchanged. It must not be null.
        /// </summary>
        private ushort[] ConvertInfoUser(ushort[] data, ushort _userADC0, short _userADCrange, ushort _userTypeLevel12,
            ushort _userLevel1, ushort _userLevel2, ushort _userGister, ushort _userDeadLevel,
            ushort _userTimeWarming, ushort _userUnit, float _concCalibr, float _userMeasRange)
        {
            userADC0 = _userADC0;
            userADCrange = _userADCrange;
            userTypeLevel1 = (ushort)(_userTypeLevel12 & 0xFF);
            userTypeLevel2 = (ushort)(_userTypeLevel12 >> 8);
            userLevel1 = _userLevel1;
            userLevel2 = _userLevel2;
            userGister = _userGister;
            userDeadLevel = _userDeadLevel;
            userTimeWarming = _userTimeWarming;
            userUnit = _userUnit;
            // _concCalibr also goes into factoryCalibrRange, the same field the factory block
            // fills.
            factoryCalibrRange = _concCalibr;
            userMeasRange = _userMeasRange;

            // Same layout as the read side; each float below is split with the high word first.
            data[0] = userADC0;
            data[1] = (ushort)userADCrange;
            data[2] = (ushort)(userTypeLevel1 + (userTypeLevel2 << 8));
            data[3] = userLevel1;
            data[4] = userLevel2;

            data[6] = userGister;
            data[7] = userDeadLevel;

            data[9] = userUnit;

            data[11] = userTimeWarming;

            Byte[] cnv;
            cnv = BitConverter.GetBytes(factoryCalibrRange);
            data[14] = BitConverter.ToUInt16(cnv, 2);
            data[15] = BitConverter.ToUInt16(cnv, 0);

            cnv = BitConverter.GetBytes(userMeasRange);
            data[16] = BitConverter.ToUInt16(cnv, 2);
            data[17] = BitConverter.ToUInt16(cnv, 0);

            return data;
        }

        /// <summary>
        /// Expects the 7 measurement registers: 0 is the ADC value, 1 the temperature, 2–3 and 4–5
        /// two floats, and 6 the current.
        /// </summary>
        private void ConvertInfoMeas(ushort[] registers)
        {
            // Stored raw, with no scaling.
            measADC = registers[0];
            measTemp = registers[1];
            //R5,  R6 измеренное после паразитный компенсации
            UInt32 tempUInt32 = ((UInt32)registers[2] << 16) + registers[3];
            Byte[] tempByte = BitConverter.GetBytes(tempUInt32);
            measResultDisplay = BitConverter.ToSingle(tempByte, 0);
            //R7, R8 измереннное LMP с учетом теплового стабилизатора и типа датчика
            tempUInt32 = ((UInt32)registers[4] << 16) + registers[5];
            tempByte = BitConverter.GetBytes(tempUInt32);
            measResult = BitConverter.ToSingle(tempByte, 0);
            // Register 6 is stored as a raw 16-bit value.
            measCurrent = registers[6];
        }

        /// <summary>
        /// Needs a link from connect(); if it was never created, modbus is null here.
        /// </summary>
        public void disconnect()
        {
            modbus.disconnect();
            connected = false;
        }

        //прочиатать информаицю о датчике
        public void GetInfoDevice()
        {
            // Reads 50 holding registers from address 0. A null or empty reply leaves every field
            // as it was, and nothing tells the caller.
            ushort[] buff = modbus.ReadHolding(0x00, 50);
            if (buff != null)
            {
                if (buff.Length > 0) ConvertInfoDevice(buff);
            }
        }
        //записать настройки датчика
        public void SetDeviceData(uint _SerialNumber, ushort _AddressHart, ushort _AddressModbus, UInt32 _WorkTime, string _ShortTag, string _LongTag, string _Description, ushort _Datemake, string _Password)
        {
            // The order is: encode and store the values, switch to CMD_SERVICE, write the block,
            // then return to CMD_NORMAL. If the write throws, the CMD_NORMAL write is skipped.
            ushort[] arr = ConvertInfoDevice(_SerialNumber, _AddressHart, _AddressModbus, _WorkTime, _ShortTag, _LongTag, _Description, _Datemake, _Password);
            // The service command is written before the block so the block write happens under it.
            SetCMD(SimpleX2.CMD_SERVICE);
            WriteMultiRegisters(0x00, arr);
            SetCMD(SimpleX2.CMD_NORMAL);
        }

        //прочиатать заводские константы
        public ushort[] GetInfoFactory()
        {
            // Returns the raw 34-register block after decoding it into the fields, or null on a
            // null or empty reply. SetFactoryData reuses this block as the template for its write.
            ushort[] buff = modbus.ReadHolding(0xC8, 34);
            if (buff != null && buff.Length > 0) { ConvertInfoFactory(buff); return buff; } else return null;
        }
        //записать заводские константы
        public void SetFactoryData(ushort _typeSensor, string _formulaGaza,
            ushort _factoryADC0, short _factoryADCrange, ushort _factoryTypeLevel12, ushort _factoryLevel1, ushort _factoryLevel2,
            ushort _factoryGister, ushort _factoryDeadLevel, ushort _factoryUnitMeasure, ushort _factoryUnit,
            float _factoryConcVOL, float _factoryConcPPM, float _factoryConcMASS, ushort _factoryMolarMass, ushort _factoryDiscretVOL,
            float _factoryFilter, ushort _LMP1, ushort _LMP2)
        {

            // Rereads the block first so the registers that ConvertInfoFactory leaves alone are
            // written back with the device's current values.
            ushort[] buff = this.GetInfoFactory();
            ushort[] arr = ConvertInfoFactory(buff, _typeSensor, _formulaGaza, _factoryADC0, _factoryADCrange, _factoryTypeLevel12, _factoryLevel1, _factoryLevel2,
                _factoryGister, _factoryDeadLevel, _factoryUnitMeasure, _factoryUnit, _factoryConcVOL, _factoryConcPPM, _factoryConcMASS, _factoryMolarMass, _factoryDiscretVOL,
                _factoryFilter, _LMP1, _LMP2);
            // The same CMD_SERVICE / write / CMD_NORMAL bracket as SetDeviceData, at address 0xC8.
            this.SetCMD(SimpleX2.CMD_SERVICE);
            this.WriteMultiRegisters(0xC8, arr);
            this.SetCMD(SimpleX2.CMD_NORMAL);
        }

        //прочиатать пользовательские константы
        public ushort[] GetInfoUser()
        {
            // Reads 18 holding registers from 0x38 and returns them after decoding, or null on a
            // null or empty reply.
            ushort[] buff = modbus.ReadHolding(0x38, 18);
            if (buff != null && buff.Length > 0) { ConvertInfoUser(buff); return buff; } else return null;
        }
        //записать пользовательские константы
        public void SetUserData(ushort _userADC0, short _userADCrange, ushort _userTypeLevel12, ushort _userLevel1, ushort _userLevel2,
            ushort _userGister, ushort _userDeadLevel, ushort _userTimeWarming, ushort _userUnit, float _concCalibr, float _userMeasRange)
        {
            // Read-modify-write like SetFactoryData, but this write is not wrapped in CMD_SERVICE
            // and CMD_NORMAL.
            ushort[] buff = this.GetInfoUser();
            ushort[] arr = this.ConvertInfoUser(buff, _userADC0, _userADCrange, _userTypeLevel12, _userLevel1, _userLevel2, _userGister,
                _userDeadLevel, _userTimeWarming, _userUnit, _concCalibr, _userMeasRange);
            this.WriteMultiRegisters(0x38, arr);
        }

        //прочиатать измерения
        public bool GetInfoMeas()
        {
            // Reads 7 input registers, not holding registers, starting at address 11. Returns true
            // only when a non-empty reply was decoded; on false, the fields keep their earlier
            // values.
            ushort[] buff = modbus.ReadInput(11, 7);
            if (buff != null)
            {
                if (buff.Length > 0) { ConvertInfoMeas(buff); return true; } else return false;
            }
            else return false;
        }

        /// <summary>
        /// Writes the command code to holding register 69. The device and factory writes call this
        /// before and after their block writes.
        /// </summary>
        public void SetCMD(ushort cmd)
        {
            this.modbus.WriteSingleRegister(69, cmd);
        }

        /// <summary>
        /// Sends both halves in one multi-register write starting at address.
        /// </summary>
        public void WriteFloat(ushort address, float value)
        {
            byte[] cnv = BitConverter.GetBytes(value);
            ushort[] buff = new ushort[2];
            // The high word comes first, to match the device's float layout. address takes the high
            // word and address+1 the low word.
            buff[0] = BitConverter.ToUInt16(cnv, 2);
            buff[1] = BitConverter.ToUInt16(cnv, 0);

            this.modbus.WriteMultiRegisters(address, buff);
        }
        /// <summary>
        /// Passes straight to the Modbus link; these wrappers add no checks or conversion.
        /// </summary>
        public void WriteSingleRegister(ushort address, ushort register)
        {
            this.modbus.WriteSingleRegister(address, register);
        }
        public void WriteMultiRegisters(ushort address, ushort[] registers)
        {
            this.modbus.WriteMultiRegisters(address, registers);
        }
        /// <summary>
        /// Returns the link's result unchanged, including a null one.
        /// </summary>
        public ushort[] ReadMultiRegisters(ushort address, ushort length)
        {
            return this.modbus.ReadHolding(address, length);
        }
        /// <summary>
        /// Reads one holding register and returns the first element of the reply; there is no null
        /// check here, unlike in the Get methods.
        /// </summary>
        public ushort ReadSingleRegister(ushort address)
        {
            ushort[] buff = this.modbus.ReadHolding(address, 1);
            return buff[0];
        }
    }
}
