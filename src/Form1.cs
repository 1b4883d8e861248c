/*
 * Drives one SimpleX2 sensor from a toolbar: the left grid edits the program settings and the
 * right grid shows the device object, whose properties are both what was read and what will be
 * written. Connect saves the settings, builds a new SimpleX2 from the port name, interface and
 * matching address, opens it and reads all four data blocks. Each write button passes the device's
 * current property values, as edited in the grid, back to the matching Set method and then
 * refreshes the grid. UpdateButtons must run after every connect or disconnect, so that only the
 * connect button and settings work while offline.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace WindowsFormsApp1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Null until the first connect; every connect replaces it with a new object, which is also
        /// what gridDevice shows.
        /// </summary>
        private SimpleX2 device;

        public Form1()
        {
            InitializeComponent();
            // The grid edits the settings object in place; the changes are saved only when
            // buttonConnect_Click calls Save.
            gridSettings.SelectedObject = Program.Settings;
            //команды датчика: константы CMD_ класса SimpleX2
            foreach (FieldInfo field in typeof(SimpleX2).GetFields())
            {
                // Only the name is stored; buttonCMD_Click finds the field again by name, reads it
                // with GetValue(null) and unboxes it to ushort, so each CMD_ field must be a
                // public static ushort.
                if (field.Name.StartsWith("CMD_")) comboCMD.Items.Add(field.Name);
            }
            // Needs at least one CMD_ field, since setting index 0 on an empty list throws.
            comboCMD.SelectedIndex = 0;
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // The null check comes first so that device.admin below is never read on a null
            // device.
            bool connected = device != null && device.Connected;
            buttonConnect.Text = connected ? "Отключить" : "Подключить";
            buttonRead.Enabled = connected;
            buttonWriteDevice.Enabled = connected;
            buttonWriteUser.Enabled = connected;
            buttonCMD.Enabled = connected;
            //заводские константы пишутся только в сервисном режиме
            buttonWriteFactory.Enabled = connected && device.admin;
        }

        private void ReadDevice()
        {
            device.GetInfoDevice();
            device.GetInfoFactory();
            device.GetInfoUser();
            // Only the measurement read's result is checked; the grid is refreshed either way and
            // shows whatever values the object now holds.
            if (!device.GetInfoMeas()) MessageBox.Show("Датчик не отвечает", Text);
            gridDevice.Refresh();
        }

        private void buttonSettings_Click(object sender, EventArgs e)
        {
            gridSettings.Visible = !gridSettings.Visible;
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            if (device != null && device.Connected)
            {
                device.disconnect();
            }
            else
            {
                Program.Settings.Save();
                // Interface 1 takes the HART address and any other value takes the Modbus address;
                // for example, interface 0 with modbus_address 1 gives address 1.
                byte address = Program.Settings.port_interface == 1 ? Program.Settings.hart_address : Program.Settings.modbus_address;
                device = new SimpleX2(Program.Settings.port_name, Program.Settings.port_interface, address);
                // Bound before connect, so the grid shows the new object even when the port fails
                // to open.
                gridDevice.SelectedObject = device;
                if (device.connect()) ReadDevice();
                else MessageBox.Show("Нет связи с датчиком", Text);
            }
            UpdateButtons();
        }

        private void buttonRead_Click(object sender, EventArgs e)
        {
            ReadDevice();
        }

        private void buttonWriteDevice_Click(object sender, EventArgs e)
        {
            // The arguments are the device's own properties, which the grid has already changed,
            // so this writes back what the user sees.
            device.SetDeviceData(device.SerialNumber, device.AddressHart, device.AddressModbus, device.WorkTime,
                device.ShortTag, device.LongTag, device.Description, device.Date_make, device.Password);
            gridDevice.Refresh();
        }

        private void buttonWriteFactory_Click(object sender, EventArgs e)
        {
            // The two level types share one ushort, with level 1 in the low byte and level 2 in
            // the high byte; types 2 and 3 give 2 + 768 = 770.
            device.SetFactoryData(device.TypeSensor, device.FormulaGaza, device.FactoryADC0, device.FactoryADCrange,
                (ushort)(device.FactoryTypeLevel1 + (device.FactoryTypeLevel2 << 8)), device.FactoryLevel1, device.FactoryLevel2,
                device.FactoryGister, device.FactoryDeadLevel, device.FactoryUnitMeasure, device.FactoryUnit,
                device.FactoryConcVOL, device.FactoryConcPPM, device.FactoryConcMASS, device.FactoryMolarMass, device.FactoryDiscretVOL,
                device.FactoryFilter, device.LMP_params_11, device.LMP_params_21);
            gridDevice.Refresh();
        }

        private void buttonWriteUser_Click(object sender, EventArgs e)
        {
            // Same packing as for the factory levels; FactoryCalibrRange is written by this user
            // write and not by the factory write.
            device.SetUserData(device.UserADC0, device.UserADCrange, (ushort)(device.UserTypeLevel1 + (device.UserTypeLevel2 << 8)),
                device.UserLevel1, device.UserLevel2, device.UserGister, device.UserDeadLevel, device.UserTimeWarming,
                device.UserUnit, device.FactoryCalibrRange, device.UserMeasRange);
            gridDevice.Refresh();
        }

        private void buttonCMD_Click(object sender, EventArgs e)
        {
            // Looks up the field named by the selected item and sends its value as the command.
            device.SetCMD((ushort)typeof(SimpleX2).GetField((string)comboCMD.SelectedItem).GetValue(null));
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the port on exit if it is still open.
            if (device != null && device.Connected) device.disconnect();
        }
    }
}
