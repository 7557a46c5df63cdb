using System;
using System.Collections;

namespace UPSConsoleApplication.CommunicationProtocol
{
    /// <summary>
    /// JBUS (Modbus RTU) framing: MakeSendByte lists the frame's bytes as ints, AddCRC closes it
    /// with the CRC-16 and ArrayToByte makes the bytes that GetSendData hands to the link.
    /// </summary>
    public class JBus
    {
        private byte[] SendData = new byte[0];

        public byte[] GetSendData
        {
            get { return SendData; }
        }

        /// <summary>
        /// Appends the Modbus CRC-16 (polynomial 0xA001, start 0xFFFF) of the frame, low byte
        /// first.
        /// </summary>
        public void AddCRC(ref ArrayList Frame)
        {
            int crc = CRC16(Frame, Frame.Count);
            Frame.Add(crc & 0xFF);
            Frame.Add(crc >> 8);
        }

        public static int CRC16(IList Frame, int Length)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < Length; i++)
            {
                crc ^= Convert.ToInt32(Frame[i]) & 0xFF;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (crc >> 1) ^ 0xA001;
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }

        public void ArrayToByte(ArrayList Frame)
        {
            SendData = new byte[Frame.Count];
            for (int i = 0; i < Frame.Count; i++)
            {
                SendData[i] = Convert.ToByte(Frame[i]);
            }
        }
    }
}
