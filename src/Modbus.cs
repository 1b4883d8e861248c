/*
 * Modbus RTU master over a serial port. The public read and write methods build the request
 * without the slave address, with the function code first and big-endian fields after it, and hand
 * it to Transact. Transact adds the slave address and the CRC, sends the frame, reads exactly the
 * length of reply it expects and checks that reply. connect must succeed before any transaction,
 * because it is what creates the port.
 */
using System;
using System.IO.Ports;

namespace WindowsFormsApp1
{
    /// <summary>
    /// Ведущий Modbus RTU на последовательном порту: 9600 бод, 8 бит данных, без чётности, 1 стоповый бит.
    /// Чтения возвращают null, записи false, если верного ответа нет (тайм-аут, ошибка CRC,
    /// ответ другого ведомого или на другую функцию, ответ с исключением Modbus).
    /// </summary>
    internal class Modbus
    {
        private readonly string portName;
        private readonly byte address;
        /// <summary>
        /// Null until connect; it is kept after disconnect, and the next connect creates a new
        /// SerialPort.
        /// </summary>
        private SerialPort port;

        public Modbus(string portName, byte address)
        {
            this.portName = portName;
            this.address = address;
        }

        public bool connect()
        {
            try
            {
                port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
                // Each Read waits up to one second; Transact turns the resulting TimeoutException
                // into a null answer.
                port.ReadTimeout = 1000;
                port.Open();
                return true;
            }
            catch (Exception)
            {
                // Any failure to open, such as a missing port or one already in use, gives false.
                return false;
            }
        }

        public void disconnect()
        {
            if (port != null) port.Close();
        }

        //функция 0x03
        public ushort[] ReadHolding(ushort address, ushort count)
        {
            return ReadRegisters(0x03, address, count);
        }

        //функция 0x04
        public ushort[] ReadInput(ushort address, ushort count)
        {
            return ReadRegisters(0x04, address, count);
        }

        //функция 0x06
        public bool WriteSingleRegister(ushort address, ushort value)
        {
            // A 0x06 reply echoes the request: address, function, two register bytes, two value
            // bytes and two CRC bytes, which makes 8 bytes.
            byte[] request = { 0x06, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
            return Transact(request, 8) != null;
        }

        //функция 0x10
        public bool WriteMultiRegisters(ushort address, ushort[] values)
        {
            // For example, two values give 6 + 4 = 10 bytes; the reply holds address, function,
            // start address, quantity and CRC, which makes 8 bytes.
            byte[] request = new byte[6 + values.Length * 2];
            request[0] = 0x10;
            request[1] = (byte)(address >> 8);
            request[2] = (byte)address;
            request[3] = (byte)(values.Length >> 8);
            request[4] = (byte)values.Length;
            // The byte count is one byte, so the cast truncates it for more than 127 registers.
            request[5] = (byte)(values.Length * 2);
            for (int i = 0; i < values.Length; i++)
            {
                request[6 + i * 2] = (byte)(values[i] >> 8);
                request[7 + i * 2] = (byte)values[i];
            }
            return Transact(request, 8) != null;
        }

        private ushort[] ReadRegisters(byte function, ushort address, ushort count)
        {
            byte[] request = { function, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count };
            // Ответ: адрес, функция, число байт, данные, CRC.
            byte[] answer = Transact(request, 5 + count * 2);
            // A reply for 10 registers is 5 + 20 = 25 bytes, and its byte-count field must read
            // 20; since that field is one byte, counts above 127 never match.
            if (answer == null || answer[2] != count * 2) return null;
            ushort[] registers = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                // Big-endian: bytes 0x40 and 0x20 become 0x4020.
                registers[i] = (ushort)((answer[3 + i * 2] << 8) + answer[4 + i * 2]);
            }
            return registers;
        }

        /// <summary>
        /// Посылает кадр (адрес ведомого, request, CRC) и ждёт ответ длиной answerLength байт.
        /// </summary>
        private byte[] Transact(byte[] request, int answerLength)
        {
            // Address, request and two CRC bytes; a 5-byte read request becomes an 8-byte frame.
            byte[] frame = new byte[request.Length + 3];
            frame[0] = address;
            Array.Copy(request, 0, frame, 1, request.Length);
            // The CRC covers every byte except the two that will hold it.
            ushort crc = Crc(frame, frame.Length - 2);
            // The CRC goes out low byte first, as RTU framing requires.
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);

            byte[] answer = new byte[answerLength];
            try
            {
                // Drops leftover bytes so that they are not read as the start of this reply.
                port.DiscardInBuffer();
                port.Write(frame, 0, frame.Length);
                int received = 0;
                while (received < answerLength)
                {
                    // Read may return fewer bytes than asked for, so the loop adds them up. Once
                    // five bytes are in, a function byte with bit 0x80 set marks an exception
                    // reply; that reply is shorter than expected, and waiting for the rest would
                    // only time out.
                    received += port.Read(answer, received, answerLength - received);
                    // Ответ с исключением: адрес, функция | 0x80, код исключения, CRC.
                    if (received >= 5 && answer[1] == (frame[1] | 0x80)) return null;
                }
            }
            catch (TimeoutException)
            {
                // Only timeouts are caught; other errors, such as a closed port, reach the caller.
                return null;
            }
            crc = Crc(answer, answerLength - 2);
            // A reply from another slave or for another function, or one with a bad CRC, is
            // rejected even when its length is right.
            if (answer[0] != address || answer[1] != frame[1]
                || answer[answerLength - 2] != (byte)crc || answer[answerLength - 1] != (byte)(crc >> 8)) return null;
            return answer;
        }

        //CRC-16/Modbus: начальное значение 0xFFFF, полином 0xA001
        private static ushort Crc(byte[] data, int length)
        {
            // Reflected CRC-16: each byte is XORed into the low bits and shifted out least
            // significant bit first, which is why the result's low byte is sent first.
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
