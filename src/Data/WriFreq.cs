/*
 * Appends the XOR of all command bytes as a check byte, so 01 02 04 becomes 01 02 04 07; each call
 * replaces the shared static package.
 */
namespace CPS_NoneDisplay.Data
{
    class WriFreq
    {
        // 打包后的指令: 指令 + 异或校验
        public static byte[] send_data_package = new byte[0];

        // 组包: 指令后加一个字节, 为指令所有字节的异或
        public static void Composition_Package(byte[] cmd)
        {
            byte check = 0;
            send_data_package = new byte[cmd.Length + 1];
            for (int i = 0; i < cmd.Length; i++)
            {
                send_data_package[i] = cmd[i];
                check ^= cmd[i];
            }
            send_data_package[cmd.Length] = check;
        }
    }
}
