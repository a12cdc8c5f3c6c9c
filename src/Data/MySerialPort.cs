/*
 * Adds a one-byte write to SerialPort by passing a single-element buffer to Write.
 */
using System;
using System.IO.Ports;

namespace CPS_NoneDisplay.Data
{
    class MySerialPort:SerialPort
    {

        // 写一个字节
        public void WriteByte(Byte dat)
        {
            Byte[] buffer = new Byte[1];
            buffer[0] = dat;
            this.Write(buffer, 0, 1);
        }
    }
}
