/*
 * xUnit tests that drive SimpleX2 over Modbus against the device on the serial port named by
 * SENSOR_PORT. Connect opens a connection with interface 0 and records it, and Dispose closes
 * every recorded connection after each test. Writes go through one connection and are checked
 * through a fresh one, so the assertions see what the device returns rather than properties the
 * writer has set.
 */
using System;
using System.Collections.Generic;
using WindowsFormsApp1;
using Xunit;

// Each test talks to the one device stand-in that stubs/device.sh starts; its port is in SENSOR_PORT.
public class SimpleX2Tests : IDisposable
{
    /// <summary>
    /// Null when the variable is unset, and then every Connect assertion fails.
    /// </summary>
    private static readonly string port = Environment.GetEnvironmentVariable("SENSOR_PORT");
    private readonly List<SimpleX2> connected = new List<SimpleX2>();

    /// <summary>
    /// Interface 0 selects Modbus; the Assert stops the test at once if the port cannot be opened.
    /// </summary>
    private SimpleX2 Connect(byte address = 1)
    {
        SimpleX2 device = new SimpleX2(port, 0, address);
        Assert.True(device.connect());
        connected.Add(device);
        return device;
    }

    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so connections never
    /// outlive their test.
    /// </summary>
    public void Dispose()
    {
        foreach (SimpleX2 device in connected) device.disconnect();
    }

    [Fact]
    public void ConnectOpensOnlyAModbusPortThatExists()
    {
        Assert.True(Connect().Connected);
        Assert.False(new SimpleX2("/dev/no-such-port", 0, 1).connect());
        // The same port with interface 1 must fail, so the result of connect depends on the
        // interface and not only on the port.
        Assert.False(new SimpleX2(port, 1, 1).connect());
    }

    [Fact]
    public void PassportIsWrittenAndReadBack()
    {
        SimpleX2 writer = Connect();
        writer.GetInfoDevice();
        writer.SetDeviceData(123456, 5, 1, 70000, "TAG", "LONG TAG 1", "GAS SENSOR", 2612, "123");

        // A fresh object holds no values from the write, so the assertions below reflect the
        // device.
        SimpleX2 reader = Connect();
        reader.GetInfoDevice();
        Assert.Equal(0x1234, reader.DeviceID);
        Assert.Equal("1.05", reader.HardVersion);
        Assert.Equal("2.10", reader.SoftVersion);
        Assert.Equal(123456u, reader.SerialNumber);
        Assert.Equal(5, reader.AddressHart);
        Assert.Equal(1, reader.AddressModbus);
        Assert.Equal(70000u, reader.WorkTime);
        // Strings come back padded with NUL to their field width: 8 characters for the short tag,
        // 32 for the long tag and the description, and 4 for the password.
        Assert.Equal("TAG".PadRight(8, '\0'), reader.ShortTag);
        Assert.Equal("LONG TAG 1".PadRight(32, '\0'), reader.LongTag);
        Assert.Equal("GAS SENSOR".PadRight(32, '\0'), reader.Description);
        Assert.Equal(2612, reader.Date_make);
        Assert.Equal("123\0", reader.Password);
        // Register 69 is the command register and holds CMD_NORMAL after a passport write.
        Assert.Equal(SimpleX2.CMD_NORMAL, reader.ReadSingleRegister(69));
    }

    [Fact]
    public void FactoryConstantsAreWrittenAndReadBack()
    {
        SimpleX2 writer = Connect();
        writer.GetInfoFactory();
        // 2 + (3 << 8) = 770 packs level types 2 and 3; the filter is passed back exactly as it
        // was read.
        writer.SetFactoryData(SimpleX2.SENSOR_EC_LMP, "CH4", 400, -300, 2 + (3 << 8), 10, 20, 2, 1, 4, 5,
            4.4f, 44000f, 29.5f, 16, 3, writer.FactoryFilter, 11, 12);

        SimpleX2 reader = Connect();
        reader.GetInfoFactory();
        Assert.Equal(SimpleX2.SENSOR_EC_LMP, reader.TypeSensor);
        // The formula is padded with NUL to 6 characters.
        Assert.Equal("CH4\0\0\0", reader.FormulaGaza);
        Assert.Equal(400, reader.FactoryADC0);
        Assert.Equal(-300, reader.FactoryADCrange);
        Assert.Equal(2, reader.FactoryTypeLevel1);
        Assert.Equal(3, reader.FactoryTypeLevel2);
        Assert.Equal(new[] { 10, 20, 2, 1, 4, 5, 16, 3, 11, 12 }, new int[] { reader.FactoryLevel1, reader.FactoryLevel2,
            reader.FactoryGister, reader.FactoryDeadLevel, reader.FactoryUnitMeasure, reader.FactoryUnit,
            reader.FactoryMolarMass, reader.FactoryDiscretVOL, reader.LMP_params_11, reader.LMP_params_21 });
        Assert.Equal(4.4f, reader.FactoryConcVOL);
        Assert.Equal(44000f, reader.FactoryConcPPM);
        Assert.Equal(29.5f, reader.FactoryConcMASS);
        // the filter read as 0.29f and written back stays 29
        Assert.Equal(29, reader.ReadSingleRegister(200 + 31));
        // registers 23 and 24, which SetFactoryData does not set, keep the stand-in's 10.0
        Assert.Equal(10f, reader.FactoryCalibrRange);
    }

    [Fact]
    public void UserSettingsAreWrittenAndReadBack()
    {
        // This connection is not kept in a variable but is still closed through the connected
        // list.
        Connect().SetUserData(500, -200, 1 + (2 << 8), 30, 40, 3, 2, 60, 1, 50f, 100f);

        SimpleX2 reader = Connect();
        reader.GetInfoUser();
        Assert.Equal(new[] { 500, -200, 1, 2, 30, 40, 3, 2, 60, 1 }, new int[] { reader.UserADC0, reader.UserADCrange,
            reader.UserTypeLevel1, reader.UserTypeLevel2, reader.UserLevel1, reader.UserLevel2, reader.UserGister,
            reader.UserDeadLevel, reader.UserTimeWarming, reader.UserUnit });
        // The 50f passed to SetUserData lands in FactoryCalibrRange.
        Assert.Equal(50f, reader.FactoryCalibrRange);
        Assert.Equal(100f, reader.UserMeasRange);
    }

    [Fact]
    public void MeasurementsAreReadOnlyFromTheAnsweringSlave()
    {
        SimpleX2 device = Connect();
        Assert.True(device.GetInfoMeas());
        // These are the fixed measurement values reported by the device on the port.
        Assert.Equal(1234, device.MeasADC);
        Assert.Equal(25, device.MeasTemp);
        Assert.Equal(5.0f, device.MeasResultDisplay);
        Assert.Equal(1.5f, device.MeasResult);
        Assert.Equal(12, device.MeasCurrent);
        device.disconnect();

        // The device answers only at address 1, so Modbus gets no valid reply for address 2 and
        // GetInfoMeas returns false.
        Assert.False(Connect(2).GetInfoMeas());
    }

    [Fact]
    public void CommandGoesToRegister69()
    {
        SimpleX2 device = Connect();
        // The command written by SetCMD is read back from register 69.
        device.SetCMD(SimpleX2.CMD_CALIBR_ZERO);
        Assert.Equal(SimpleX2.CMD_CALIBR_ZERO, device.ReadSingleRegister(69));
    }

    [Fact]
    public void RegistersAreWrittenAndRead()
    {
        SimpleX2 device = Connect();
        device.WriteFloat(100, 2.5f);
        // 2.5f has the bit pattern 0x40200000 and is stored high word first.
        Assert.Equal(new ushort[] { 0x4020, 0x0000 }, device.ReadMultiRegisters(100, 2));
        device.WriteSingleRegister(102, 7);
        Assert.Equal(7, device.ReadSingleRegister(102));
        // The two values fill registers 103 and 104 in order.
        device.WriteMultiRegisters(103, new ushort[] { 0xABCD, 9 });
        Assert.Equal(0xABCD, device.ReadSingleRegister(103));
        Assert.Equal(9, device.ReadSingleRegister(104));
    }

    [Fact]
    public void ReadPastTheDeviceGivesNull()
    {
        // When Modbus gets no valid reply for the range, ReadMultiRegisters returns null.
        Assert.Null(Connect().ReadMultiRegisters(230, 10));
    }
}
