using System;
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models
{
    public enum NwDataTypes
    {
        #region none
        /// <summary>
        /// None found.
        /// </summary>
        [Description("None")]
        None = 0,
        #endregion

        #region modbus data types - defined by industry standards

        /// <summary>
        /// Range of between     0 and 255
        /// </summary>
        [Description("Modbus Unsigned 8 bit integer")]
        [NumberOfPoints(1)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(byte))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(byte))]
        U8 = 100,
        /// <summary>
        /// Range of between  0 bis 65,535
        /// </summary>
        [Description("Modbus Unsigned 16 bit integer")]
        [NumberOfPoints(1)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(ushort))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(ushort))]
        U16 = 101,
        /// <summary>
        /// Range of between  0 bis 4,294,967,295
        /// </summary>
        [Description("Modbus Unsigned 32 bit integer")]
        [NumberOfPoints(2)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(uint))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(uint))]
        U32 = 102,
        /// <summary>
        /// Range of between  -2,147,483,648 bis 2,147,483,647.
        /// </summary>
        [Description("Modbus Signed 32 bit integer")]
        [NumberOfPoints(2)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        S32 = 103,
        /// <summary>
        /// Range of between  -32,768 bis 32,767
        /// </summary>
        [Description("Modbus Signed 16 bit integer")]
        [NumberOfPoints(1)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        S16 = 104,
        /// <summary>
        /// Range of between  0 bis 18,446,744,073,709,551,615 or (2^64 - 1)
        /// </summary>
        [Description("Modbus Unsigned 64 bit integer")]
        [NumberOfPoints(4)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt64))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt64))]
        UL = 105,
        /// <summary>
        /// value is stored as -d.ddd x (10 later #) and can not have greater than six digits of precision. The maximum value for d. ddd is 3.402823. The minimum is 1 . 175495. The maximum value for the exponent is +38 and the minimum is -37,
        /// </summary>
        [Description("Float 32 bit (OPC UA/DA, Modbus)")]
        [NumberOfPoints(2)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.ModbusTcp, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.SerialCom, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        Float = 106,

        #endregion

        #region OPC Simple Types

        /// <summary>
        /// 1 byte
        /// </summary>
        [Description("Boolean (OPC UA/DA, IoT Box)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.Boolean, ClrType = typeof(Boolean))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.Boolean, ClrType = typeof(Boolean))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.IoBox, Category = NwDataTypeCategories.Boolean, ClrType = typeof(Boolean))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.Boolean, ClrType = typeof(Boolean))]
        Boolean = 107,
        /// <summary>
        /// type is a 1 byte signed integer. V  Range of between -128 and 127.
        /// </summary>
        [Description("OPC UA/DA Signed Byte")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(SByte))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(SByte))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(SByte))]
        SByte = 108,
        /// <summary>
        /// Range of between 0 and 255
        /// </summary>
        [Description("OPC UA/DA Byte")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(byte))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(byte))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(byte))]
        Byte = 109,
        /// <summary>
        /// Range of between -32,768 and 32,767
        /// </summary>
        [Description("OPC UA/DA Signed 16 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        Int16 = 110,
        /// <summary>
        /// Range of between 0 and 65,535
        /// </summary>
        [Description("OPC UA/DA Unsigned 16 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt16))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt16))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt16))]
        UInt16 = 111,
        /// <summary>
        /// Range of between -2,147,483,648 and 2,147,483,647.
        /// </summary>
        [Description("OPC UA/DA Signed 32 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        Int32 = 112,
        /// <summary>
        /// Range of between 0 and 4,294,967,295.
        /// </summary>
        [Description("OPC UA/DA Unsigned 32 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt32))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt32))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt32))]
        UInt32 = 113,
        /// <summary>
        /// Range of between -9,223,372,036,854,775,808 and 9,223,372,036,854,775,807 or (2^64 / 2 - 1)
        /// </summary>
        [Description("OPC UA/DA Signed 64 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int64))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int64))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int64))]
        Int64 = 114,
        /// <summary>
        /// Range of between 0 and 18,446,744,073,709,551,615 or (2^64 - 1)
        /// </summary>
        [Description("OPC UA/DA Unsigned 64 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt64))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt64))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt64))]
        UInt64 = 115,
        /// <summary>
        /// Double-precision floating-point type whose range is between ± 5.0 × 10-324 and ± 1.7 × 10308. The number of significant digits is 15 or 16 and the size is 8 bytes.
        /// </summary>
        [Description("Double (OPC UA/DA, IoT Box)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Double))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Double))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.IoBox, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Double))]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Double))]
        Double = 116,
        /// <summary>
        /// the date is stored as two 4 byte floating points. The whole part is the number of days since December 30th 1899, while the decimal part is the fractional part of a 24 hour day. For example,  12 hours would be represented as 0.5, as it is half a day. All OPC servers must accept dates that are expressed either as a double or as a date some local server have problems with negative dates, thus all dates will be passed as positive double
        /// </summary>
        [Description("OPC UA/DA DateTime")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.DateTime, ClrType = typeof(DateTime), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.DateTime, ClrType = typeof(DateTime), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.DateTime, ClrType = typeof(DateTime), IsVariant = true)]
        DateTime = 117,
        /// <summary>
        /// string is a array of characters that ends with a ‘\0r’. It can be variant or not.
        /// </summary>
        [Description("String (OPC UA/DA, IoT Box)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcDA, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.IoBox, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        String = 118,
        /// <summary>
        /// VType.Guid, a 128-bit integer (4x UInt32) created by some server implementations to be unique for each item (e.g. MAC address)
        /// </summary>
        [Description("S7 GUID")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.OpcUA, Category = NwDataTypeCategories.Uuid, ClrType = typeof(Guid), IsVariant = true)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.MqBroker, Category = NwDataTypeCategories.Uuid, ClrType = typeof(Guid), IsVariant = true)]
        Guid = 119,

        #endregion

        #region siemens S7 data types        
        /// <summary>
        /// True/False
        /// </summary>
        [Description("S7 Bit")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.Boolean, ClrType = typeof(bool))]
        Bit_S7 = 700,
        /// <summary>
        /// Range of between 0 and 255
        /// </summary>
        [Description("S7 Byte")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Byte))]
        Byte_S7 = 701,
        /// <summary>
        /// Range of between -32,768 and 32,767
        /// </summary>
        [Description("S7 Word (Signed 16 bit integer)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        Word_S7 = 702,
        /// <summary>
        /// Range of between 0 and 4,294,967,295.
        /// </summary>
        [Description("S7 DWord(Signed 32 bit integer))")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        DWord_S7 = 703,
        /// <summary>
        /// Range of between -32,768 and 32,767
        /// </summary>
        [Description("S7 Signed 16 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int16))]
        Int_S7 = 704,
        /// <summary>
        /// Range of between -2,147,483,648 and 2,147,483,647.
        /// </summary>
        [Description("S7 Signed 32 bit integer")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        DInt_S7 = 705,
        /// <summary>
        /// the value is stored as -d.ddd x (10 later #) and can not have greater than six digits of precision. The maximum value for d. ddd is 3.402823. The minimum is 1 . 175495. The maximum value for the exponent is +38 and the minimum is -37,
        /// </summary>
        [Description("S7 Real (Float 32 bit)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        Real_S7 = 706,
        /// <summary>
        /// Double-precision floating-point type whose range is between ± 5.0 × 10-324 and ± 1.7 × 10308. The number of significant digits is 15 or 16 and the size is 8 bytes.
        /// </summary>
        [Description("S7 LReal (Float 64 bit)")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Double))]
        LReal_S7 = 707,
        /// <summary>
        /// string is a array of characters that ends with a ‘\0r’. It can be variant or not.
        /// </summary>
        [Description("S7 String")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        String_S7 = 708,
        /// <summary>
        /// string is a array of characters that ends with a ‘\0r’. It can be variant or not.
        /// </summary>
        [Description("S7 S7String")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        S7String_S7 = 709,
        /// <summary>
        /// string is a array of characters that ends with a ‘\0r’. It can be variant or not.
        /// </summary>
        [Description("S7 WString")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        S7WString_S7 = 710,
        /// <summary>
        /// Range of between 0 and 4,294,967,295.
        /// </summary>
        [Description("S7 Timer (Unsigned 32 bit integer))")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt32))]
        Timer_S7 = 711,
        /// <summary>
        /// Range of between 0 and 65,535
        /// </summary>
        [Description("S7 Counter (Unsigned 16 bit integer))")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(UInt16))]
        Counter_S7 = 712,
        /// <summary>
        /// the date is stored as two 4 byte floating points. The whole part is the number of days since December 30th 1899, while the decimal part is the fractional part of a 24 hour day. For example,  12 hours would be represented as 0.5, as it is half a day. All OPC servers must accept dates that are expressed either as a double or as a date some local server have problems with negative dates, thus all dates will be passed as positive double
        /// </summary>
        [Description("S7 DateTime")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.DateTime, ClrType = typeof(DateTime), IsVariant = true)]
        DateTime_S7 = 713,
        /// <summary>
        /// the date is stored as two 4 byte floating points. The whole part is the number of days since December 30th 1899, while the decimal part is the fractional part of a 24 hour day. For example,  12 hours would be represented as 0.5, as it is half a day. All OPC servers must accept dates that are expressed either as a double or as a date some local server have problems with negative dates, thus all dates will be passed as positive double
        /// </summary>
        [Description("S7 DateTimeLong")]
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.PlcS7, Category = NwDataTypeCategories.DateTime, ClrType = typeof(DateTime), IsVariant = true)]
        DateTimeLong_S7 = 714,

        #endregion

        #region rockwell data types (CIP)
        /// <summary>
        /// Bool
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.Boolean, ClrType = typeof(bool))]
        Bool_AB = 800,
        /// <summary>
        /// Bool[]
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.Boolean, ClrType = typeof(bool[]))]
        BoolArray_AB = 801,

        /// <summary>
        /// Sint
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(SByte))]
        SInt_AB = 802,
        /// <summary>
        /// Sint[]
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(SByte[]))]
        SIntArray_AB = 803,
        /// <summary>
        /// Dint
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32))]
        DInt_AB = 804,
        /// <summary>
        /// Dint[]
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int32[]))]
        DIntArray_AB = 805,
        /// <summary>
        /// Lint
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int64))]
        LInt_AB = 806,
        /// <summary>
        /// Lint[]
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFixed, ClrType = typeof(Int64[]))]
        LIntArray_AB = 807,
        /// <summary>
        /// REAL (float)
        /// </summary>        
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single))]
        Real_AB = 808,
        /// <summary>
        /// REAL[0..n] (float[])
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.NumericFloating, ClrType = typeof(Single[]))]
        RealArray_AB = 809,
        /// <summary>
        /// String
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.String, ClrType = typeof(string), IsVariant = true)]
        String_AB = 810,
        /// <summary>
        /// Array of strings (string[]). 
        /// If array contains fix set of strings in first iteration reader will create all tags.
        /// </summary>
        [NumberOfPoints(0)]
        [DataCollectorType(DataCollectorType = DataCollectorTypes.LibPlc, Category = NwDataTypeCategories.String, ClrType = typeof(string[]), IsVariant = true)]
        StringArray_AB = 811,
        #endregion
    }
}
