// Radio stand-in: the two-way radio is a device and is not rebuilt. This small program
// (or its Radio class, in-process) sits on the radio's end of the cable that cable.sh lays
// and answers what WriFreq1 sends: the handshake, the programming key, reads and writes of
// 8-byte rows of its 1024-byte memory, and the end command. It prints every frame in hex.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace RadioStandIn
{
    public class Radio
    {
        public string Model = "A01-PMW";
        public string Version = "V1.00";
        public int Band = 0;
        public string Key = "XY@16";
        // With Echo, every frame comes back to the program before the answer, as on a
        // one-wire cable.
        public bool Echo = false;
        public byte[] Memory = new byte[1024];

        SerialPort port;
        Thread thread;
        volatile bool running;

        public Radio()
        {
            for (int i = 0; i < Memory.Length; i++)
            {
                Memory[i] = 0xFF;
            }
        }

        public void Start(string portName)
        {
            port = new SerialPort(portName);
            port.ReadTimeout = 100;
            port.Open();
            // A radio just put on the cable has heard nothing yet: drop what an earlier user of
            // the line left in it.
            port.DiscardInBuffer();
            running = true;
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            running = false;
            thread.Join();
            port.Close();
        }

        static void Main(string[] args)
        {
            Radio radio = new Radio();
            string portName = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": portName = args[i + 1]; break;
                    case "--model": radio.Model = args[i + 1]; break;
                    case "--version": radio.Version = args[i + 1]; break;
                    case "--band": radio.Band = int.Parse(args[i + 1]); break;
                    case "--key": radio.Key = args[i + 1]; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            radio.Start(portName);
            Console.WriteLine("radio " + radio.Model + " " + radio.Version + " on " + portName);
            Thread.Sleep(Timeout.Infinite);
        }

        // The next byte from the cable; throws once Stop is called.
        int Next()
        {
            while (true)
            {
                try
                {
                    return port.ReadByte();
                }
                catch (TimeoutException)
                {
                    if (!running)
                    {
                        throw;
                    }
                }
            }
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    if (Next() != 0x24)
                    {
                        continue;
                    }
                    byte[] f = new byte[Next() + 2];
                    f[0] = 0x24;
                    f[1] = (byte)(f.Length - 2);
                    for (int i = 2; i < f.Length; i++)
                    {
                        f[i] = (byte)Next();
                    }
                    if (f.Length == 12 && f[3] == 0x02 && Encoding.ASCII.GetString(f, 4, 7) == "CONNECT")
                    {
                        Log("<-", f, f.Length);
                        EchoBack(f);
                        byte band = Memory[1004] < 4 ? Memory[1004] : (byte)Band;
                        byte[] answer = new byte[16];
                        answer[0] = 0x24; answer[1] = 0x0E; answer[2] = 0x01;
                        Encoding.ASCII.GetBytes(Model.PadRight(7).Substring(0, 7), 0, 7, answer, 3);
                        answer[10] = band;
                        Encoding.ASCII.GetBytes(Version.PadRight(5).Substring(0, 5), 0, 5, answer, 11);
                        Send(answer, false);
                        continue;
                    }
                    byte check = (byte)Next();
                    byte[] packaged = new byte[f.Length + 1];
                    f.CopyTo(packaged, 0);
                    packaged[f.Length] = check;
                    Log("<-", packaged, packaged.Length);
                    EchoBack(packaged);
                    if (Xor(f, f.Length) != check)
                    {
                        Console.WriteLine("   check byte wrong, no answer");
                        continue;
                    }
                    Answer(f);
                }
            }
            catch (Exception e)
            {
                if (running)
                {
                    Console.WriteLine("radio stopped: " + e.Message);
                }
            }
        }

        void Answer(byte[] f)
        {
            int addr = f.Length > 6 ? (f[4] << 8) | f[5] : 0;
            if (f.Length == 10)
            {
                byte[] key = new byte[6];
                Encoding.ASCII.GetBytes(Key, 0, Key.Length, key, 0);
                bool same = true;
                for (int i = 0; i < 6; i++)
                {
                    same &= key[i] == f[4 + i];
                }
                Send(new byte[] { 0x24, 0x03, 0x01, f[3], (byte)(same ? 0x06 : 0x15), 0 }, true);
            }
            else if (f.Length == 7 && Encoding.ASCII.GetString(f, 4, 3) == "END")
            {
                Send(new byte[] { 0x24, 0x02, 0x01, 0x06, 0 }, true);
            }
            else if (f.Length == 7 && f[3] == 0x52 && addr + 8 <= Memory.Length)
            {
                byte[] answer = new byte[16];
                Array.Copy(f, answer, 7);
                answer[1] = 0x0D;
                Array.Copy(Memory, addr, answer, 7, 8);
                Send(answer, true);
            }
            else if (f.Length == 15 && f[3] == 0x57 && addr + 8 <= Memory.Length)
            {
                Array.Copy(f, 7, Memory, addr, 8);
                Send(new byte[] { 0x24, 0x02, 0x01, 0x06, 0 }, true);
            }
            else
            {
                Console.WriteLine("   unknown command, no answer");
            }
        }

        void EchoBack(byte[] frame)
        {
            if (Echo)
            {
                port.Write(frame, 0, frame.Length);
            }
        }

        // Sends a frame; with check, its last byte becomes the XOR of the others.
        void Send(byte[] frame, bool check)
        {
            if (check)
            {
                frame[frame.Length - 1] = Xor(frame, frame.Length - 1);
            }
            Log("->", frame, frame.Length);
            port.Write(frame, 0, frame.Length);
        }

        static byte Xor(byte[] buf, int len)
        {
            byte x = 0;
            for (int i = 0; i < len; i++)
            {
                x ^= buf[i];
            }
            return x;
        }

        static void Log(string dir, byte[] buf, int len)
        {
            Console.WriteLine(dir + " " + BitConverter.ToString(buf, 0, len).Replace("-", " "));
        }
    }
}
