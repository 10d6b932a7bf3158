/*
 * Holds shared constants for a licensing exchange with a local daemon: registry ids, request
 * codes, software and executable types, packet sizes, and result and reason codes. It also
 * computes packet checksums: it serializes a packet, folds its bytes into a 16-bit value and
 * writes that value into the first two bytes. It derives a time-based check value from the system
 * tick count, and isFreeSoftwareType classifies software types.
 */
using System;
using TalroLor;

namespace IxraNor
{
    public class JBConstants
    {
        // reg keys for config installer
        public const string KSZ_HULA_STATION = "id1";
        /// <summary>
        /// Each KSZ id names the same item as the matching K_ number below, for example id9 and
        /// K_HULA_SERVER = 9.
        /// </summary>
        public const string KSZ_HULA_SERVER = "id9";
        public const string KSZ_CCA_VITAL = "id10";
        public const string KSZ_CCA_MERCURY = "id15";
        public const string KSZ_CCA_HEARTLAND = "id16";
        public const string KSZ_HULA_SERVER_PRO = "id17";

        // this is in calling apps, such as install resource id
        // indicates communication with daemon will follow
        public const ushort SR_JBILLING = 12500;
        public const ushort SR_JBILL_LOCNS = 12501;
        public const ushort SR_JBILL_MODULES = 12502;
        public const ushort SR_JBILL_REDO_CCA_CONFIG = 12503;

        public const ushort JB_CHECK_LICENSE = 1;
        public const ushort JB_INSTALL_LICENSE = 2;
        public const ushort JB_GET_LOCNS = 3;
        public const ushort JB_GET_MODULES = 4;
        public const ushort JB_REINSTALL_LICENSE = 5;
        public const ushort JB_UNINSTALL_LICENSE = 6;
        public const ushort JB_CCA_PARAMS = 7;
        public const ushort JB_GET_APIKEY = 8;
        public const ushort JB_ADD_LOCATION = 9;

        public const ushort JB_SOFTWARE_HULA = 1;
        public const ushort JB_SOFTWARE_WPOS = 2;
        public const ushort JB_SOFTWARE_CCA_VitalTSYS = 3;
        public const ushort JB_SOFTWARE_CCA_Mercury = 4;
        public const ushort JB_SOFTWARE_CCA_Heartland = 5;

        public const ushort JB_HULA_PRO = 6;
        public const ushort JB_HULA_ENTERPRISE = 7;

        /// <summary>
        /// Numeric forms of the KSZ registry ids above.
        /// </summary>
        public const ushort K_HULA_STATION = 1;
        public const ushort K_HULA_SERVER = 9;
        public const ushort K_CCA_VITAL = 10;
        public const ushort K_CCA_MERCURY = 15;
        public const ushort K_CCA_HEARTLAND = 16;
        public const ushort K_HULA_SERVER_PRO = 17;

        public const ushort JB_GET_CHECK_LICENSE_RESULT = 20;
        public const ushort JB_NEXT_LOCNS_DATA = 21;
        public const ushort JB_NEXT_MODULES_DATA = 22;

        public const ushort SR_POP_QUIT = 50;
        public const ushort SR_POP = 51;
        public const ushort JBF_FORCE_CHECK = 64;

        public const ushort EXE_SQL_SERVER = 1;
        public const ushort EXE_CCA_SERVER = 2;
        public const ushort EXE_GIFT_SERVER = 3;
        public const ushort EXE_PRINT_SERVER = 4;
        public const ushort EXE_WPOS = 5;
        public const ushort EXE_BIOMETRIC_SERVER = 6;
        public const ushort EXE_DIGITAL_ADS_SERVER = 7;

        public const ushort DEF_BRALAVEL_PORT = 52983;

        public const ushort JBILL_PACKET_OUTBUF_LEN = 150;
        /// <summary>
        /// JbCheckSum takes its bound for bill packets from JBILL_PACKET_LENGTH, which holds the
        /// same 448, and for location packets from JBLocnsPacketLength.
        /// </summary>
        public const ushort JBillPacketLength = 448;
        public const ushort JBLocnsPacketLength = 428;
        public const ushort JBLocnsBufLen = 276;

        public const short JBRES_STOP = 0;
        public const short JBRES_RUN = 1;
        public const short JBRES_ERR = 2;
        public const short JBRES_CNTDWN = 3;
        public const short JBRES_MORE_DATA = 10;
        public const short JBRES_END_DATA = 11;

        public const short JBRSN_NEED_SETUP = 1;
        public const short JBRSN_CLOUD_ERR = 2;
        public const short JBRSN_WAITING = 3;
        public const short JBRSN_BUSY = 4;
        public const short JBRSN_TIME_CHECK = 5;
        public const short JBRSN_BAD_PARAM = 6;

        public const short JBRSN_PKT_REJECTED = 7;
        public const short JBRSN_PORT_IN_USE = 8;
        public const short JBRSN_CLOUD_RESPONSE = 9;
        public const short JBRSN_UNKNOWN_ERR = 10;
        public const short JBRSN_UNKNOWN_RESULT = 11;
        public const short JBRSN_UNKNOWN_REASON = 12;
        public const short JBRSN_TIMEOUT = 13;
        public const short JBRSN_EXPIRED_LICENSE = 14;
        public const short JBRSN_NETWORK = 15;
        public const short JBRSN_NO_CONNECTOR = 16;
        public const short JBRSN_ALREADY_SETUP = 17;
        public const short JBRSN_PARAM_MISMATCH = 18;
        public const short JBRSN_NOT_FREE = 19;
        public const short JBRSN_CRASH = 20;

        public const short JBSTOP_LESS_THAN_NDAYS = -14;

        public const short JBFLAGS_HAS_CCA = 1;
        public const short JBFLAGS_HAS_GCA = 2;

        public const ushort NXNOACK = 0x8000;
        public const short NXS_OK = 10001;
        public const short NXS_WAITING = 10002;
        public const short NXS_BUSY = 10003;
        public const short NXS_ERROR = 10004;
        public const short NXS_NETERR = 10005;

        public const short JBFREE_MAX_USERS = 99;

        public const string systemStr = "system";

        public const string newJbillServiceTag = "*&*&*&*&*&*";
        public const string reinstallServiceTag = "*$*$*$*&*&*";
        public const string uninstallServiceTag = "*@*@*@*@*@*";

        public const string getApiKey = "*!*!*!*!*!*";
        public const string addLocation = "*(*@*(*@*(*";

        public const int JBILL_PACKET_LENGTH = 448;
        private const string dict = "Z1rc-a7e5*br";

        /// <summary>
        /// True only for JB_SOFTWARE_HULA and JB_SOFTWARE_WPOS; every other value, including the
        /// CCA types, returns false.
        /// </summary>
        public static bool isFreeSoftwareType(int softwareType)
        {
            bool val = false;

            switch (softwareType)
            {
                case JB_SOFTWARE_HULA:
                case JB_SOFTWARE_WPOS:
                    val = true;
                    break;
            }
            return val;
        }

        public static string GetJbillDict()
        {
            return dict;
        }

        /// <summary>
        /// Serializes the packet and computes a 16-bit checksum over bytes 2 to length-3. This
        /// skips the two-byte checksum slot at the start and the last two bytes. Odd positions are
        /// XORed in and even positions added. The result is stored in checkSum and copied over
        /// bytes 0 and 1 of the returned array in platform byte order. The serialized array must be
        /// at least 448 bytes long.
        /// </summary>
        public static byte[] JbCheckSum(JBillPacket jbPkt)
        {
            byte[] bb = CUtils.RawSerialize(jbPkt);

            int pklen = JBILL_PACKET_LENGTH;
            short cs = 0;

            for (int i = 2; i < pklen - 2; i++)
            {
                // Example: bytes 0x10, 0x03 and 0x05 at positions 2, 3 and 4 give 0x10, then 0x10
                // ^ 0x03 = 0x13, then 0x13 + 0x05 = 0x18. Additions wrap within 16 bits.
                if (i % 2 > 0)
                    cs ^= bb[i];
                else
                    cs += bb[i];
            }
            jbPkt.checkSum = cs;

            byte[] b2 = BitConverter.GetBytes(cs);
            Array.Copy(b2, 0, bb, 0, b2.Length);

            return bb;
        }

        /// <summary>
        /// Same checksum over a location packet, bounded by JBLocnsPacketLength, so bytes 2 to 425
        /// are covered.
        /// </summary>
        public static byte[] JbCheckSum(JBLocnPacket jbPkt)
        {
            byte[] bb = CUtils.RawSerialize(jbPkt);

            int pklen = JBLocnsPacketLength;
            short cs = 0;

            for (int i = 2; i < pklen - 2; i++)
            {
                if (i % 2 > 0)
                    cs ^= bb[i];
                else
                    cs += bb[i];
            }
            jbPkt.checkSum = cs;

            byte[] b2 = BitConverter.GetBytes(cs);
            Array.Copy(b2, 0, bb, 0, b2.Length);

            return bb;
        }

        /// <summary>
        /// TickCount counts milliseconds since system start and wraps to negative after about 24.9
        /// days, so the seconds value can be negative. For 5,000,000 ms the result is 5000 seconds,
        /// plus 3255 gives 8255, which is then XORed with the fixed mask.
        /// </summary>
        public static int GetJBCheckVal()
        {
            // get the time in seconds
            int ticks = System.Environment.TickCount;
            ticks /= 1000;
            ticks += 3255;

            int check = ticks ^ unchecked((int)0xFACEBD73);
            return check;
        }
    }
}
