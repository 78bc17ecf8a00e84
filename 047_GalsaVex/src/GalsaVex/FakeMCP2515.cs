using System;
using System.Threading;

namespace GalsaVex
{
    /// <summary>
    /// This class Simulates a USB device for the indicated
    /// firmware type.
    /// </summary>
    public class FakeMCP2515 : IUSBDevice
    {
        /// <summary>
        /// One Random instance drives the simulated error counters and bus load for as long as this
        /// device exists.
        /// </summary>
        private Random random;

        private string path;
        private FirmwareType firmware_type;
        /// <summary>
        /// The state is kept between reads, so TEC and REC rise over many packets instead of being
        /// rebuilt each time.
        /// </summary>
        private MCP2515.DeviceState state;

        public FakeMCP2515(FirmwareType firmware_type_)
        {
            random = new Random();
            path = "Fake MCP2515 Device";
            firmware_type = firmware_type_;
            state = new MCP2515.DeviceState();
        }

        public void Dispose()
        {

        }

        public bool Connect(uint vendor_id, uint product_id, uint p_index)
        {
            return true;
        }

        public bool Connect(string dpath)
        {
            return true;
        }

        public void Disconnect()
        {

        }

        public string Path()
        {
            return path;
        }

        public bool GetDeviceCaps()
        {
            return true;
        }

        /// <summary>
        /// Returns the read pkt length.
        /// </summary>
        public short InputReportByteLength
        {
            // Both report lengths are fixed at 65, and the read methods below write that many
            // bytes into the caller's buffer.
            get { return 65; }
        }

        /// <summary>
        /// Returns the write pkt length.
        /// </summary>
        public short OutputReportByteLength
        {
            get { return 65; }
        }

        /// <summary>
        /// Read an incoming packet.
        /// </summary>
        /// <typeparam name="TYPE">The packet type to read.</typeparam>
        /// <param name="buff">The buffer to read into.</param>
        /// <returns>Result code.</returns>
        public unsafe IOResult ReadIncomingPacket<TYPE>(void *buff) where TYPE : struct
        {
            // The firmware type picked in the constructor decides which sample layout every read
            // produces.
            if (firmware_type == FirmwareType.PHASE_I)
            {
                return this.ReadIncomingPhaseIPacket<TYPE>(buff);
            }
            else
            {
                return this.ReadIncomingPhaseIIPacket<TYPE>(buff);
            }
        }

        /// <summary>
        /// Read an incoming packet.
        /// </summary>
        /// <typeparam name="TYPE">The packet type to read.</typeparam>
        /// <param name="buff">The buffer to read into.</param>
        /// <returns>Result code.</returns>
        public unsafe IOResult ReadIncomingPhaseIPacket<TYPE>(void *buff) where TYPE : struct
        {
            // The buffer is cleared over OutputReportByteLength (65) bytes first, so every byte
            // not set below reads as zero.
            byte* liar = (byte*)buff;
            for (int i = 0; i < OutputReportByteLength; i++)
            {
                liar[i] = 0;
            }
            {
                // outside packet data
                *liar++ = 0;  // start_tx_data
                *liar++ = 0x55;  // marker
                *liar++ = 0x40;  // pkt_type
                *liar++ = 0; // pad0
                *liar++ = 0; // pad1
                *liar++ = 4;  // dlc
                *liar++ = 0; // pad2
                *liar++ = 1; // data[0]
                *liar++ = 2; // data[1]
                *liar++ = 3; // data[2]
                *liar++ = 0; // data[3]
                *liar++ = 0; // data[4]
                *liar++ = 0; // data[5]
                *liar++ = 0; // data[6]
                *liar++ = 0xAA; // array_sig
                *liar++ = 0xA8; // array_sig
                *liar++ = 0xAA; // array_sig
                *liar++ = 0xAA; // array_sig
                *liar++ = 3; // filter_hit
                *liar++ = 0; // inc_ovr_err_cnt
                *liar++ = 0x11; // can_id
                *liar++ = 0x22; // can_id
                *liar++ = 0; // can_id
                *liar++ = 0; // can_id
                *liar++ = 0; // pad0
                *liar++ = 0; // pad1
                *liar++ = 0;  // start_tx_data
                *liar++ = 0x55;  // marker
                *liar++ = 0x40;  // pkt_type
                *liar++ = 0; // pad0
                *liar++ = 0; // pad1
                *liar++ = 0x40; // dlc
                *liar++ = 0; // pad2
                *liar++ = 0; // data[0]
                *liar++ = 0; // data[1]
                *liar++ = 0; // data[2]
                *liar++ = 0; // data[3]
                *liar++ = 0; // data[4]
                *liar++ = 0; // data[5]
                *liar++ = 0; // data[6]
                *liar++ = 0xAA; // array_sig
                *liar++ = 0xA8; // array_sig
                *liar++ = 0xAA; // array_sig
                *liar++ = 0xAA; // array_sig
                *liar++ = 0x40; // filter_hit
                *liar++ = 0; // inc_ovr_err_cnt
                *liar++ = 0; // can_id
                *liar++ = 0; // can_id
                *liar++ = 0; // can_id
                *liar++ = 0; // can_id
                *liar++ = 0; // pad0
                *liar++ = 0; // pad1
                *liar++ = 0; // pad2
                // Resets to buffer offset 1, so liar[52] through liar[59] are buffer bytes 53 to
                // 60; the status block sits at a fixed place whatever sample frames come before
                // it.
                liar = (byte*)buff + 1;
                liar[52] = 4;  // feature_cmd
            }
            {
                // status data
                state.EFLG.data = 0;
                int c;
                // About 40% of reads (values 601 to 999) change TEC: 996 to 999 reset it to zero,
                // and the rest add one.
                c = random.Next(1000);
                if (c > 600)
                {
                    if (c > 995)
                    {
                        // oops by chance we repaired some things
                        state.TEC = 0;
                    }
                    else
                    {
                        state.TEC++;
                    }
                }
                // The warning threshold of 96 is checked before the passive threshold of 128, so
                // TXEP is only ever set together with TXWAR.
                if (state.TEC >= 96)
                {
                    state.EFLG.TXWAR = true;
                    if (state.TEC >= 128)
                    {
                        state.EFLG.TXEP = true;
                    }
                }
                c = random.Next(1000);
                // REC has the same 40% chance of changing, but it is only reset when the value is
                // exactly 995, so resets happen far less often than for TEC.
                if (c > 600)
                {
                    if (c == 995)
                    {
                        // oops by chance we repaired things
                        state.REC = 0;
                    }
                    else
                    {
                        state.REC++;
                    }
                }
                if (state.REC >= 96)
                {
                    state.EFLG.RXWAR = true;
                    if (state.REC >= 128)
                    {
                        state.EFLG.RXEP = true;
                    }
                }
                // EFLG is cleared at the start of each read and rebuilt from the counters, so the
                // flags always match the current TEC and REC.
                state.EFLG.EWARN = state.EFLG.TXWAR || state.EFLG.RXWAR;
                liar[54] = state.EFLG.data;

                // tec, rec

                liar[55] = state.TEC;
                liar[56] = state.REC;

                // can_stat_reg

                liar[57] = state.can_stat_reg.data;

                // can_ctrl_reg

                liar[58] = state.can_ctrl_reg.data;

                // bus_load

                c = random.Next(100);
                // Only values 96 to 99 pass, so the bus load changes on about 4% of reads and
                // otherwise keeps its last value.
                if (c > 95)
                {
                    double bl = random.NextDouble();
                    state.SetBusLoad(bl);
                }
                liar[59] = state.status.data;
                // The 10 ms sleep sets the pace of the reader loop, which otherwise would spin as
                // fast as it can.
                Thread.Sleep(10);
            }

            return IOResult.SUCCESS;
        }

        /// <summary>
        /// Read an incoming packet.
        /// </summary>
        /// <typeparam name="TYPE">The packet type to read.</typeparam>
        /// <param name="buff">The buffer to read into.</param>
        /// <returns>Result code.</returns>
        public unsafe IOResult ReadIncomingPhaseIIPacket<TYPE>(void *buff) where TYPE : struct
        {
            // Phase II frames are shorter and carry a second marker byte, but the status block is
            // still written at the same offsets as in Phase I.
            byte* liar = (byte*)buff;
            for (int i = 0; i < OutputReportByteLength; i++)
            {
                liar[i] = 0;
            }
            {
                // outside packet data
                *liar++ = 0;  // start_tx_data
                *liar++ = 0x84; // Phase II marker
                *liar++ = 0x55; // marker
                *liar++ = 0x40; // pkt_type
                *liar++ = 0; // pad
                *liar++ = 1; // data[0]
                *liar++ = 2; // data[1]
                *liar++ = 3; // data[2]
                *liar++ = 0xa3; // Ext Id bit, can_id
                *liar++ = 0xAA; // can_id
                *liar++ = 0xA8; // can_id
                *liar++ = 0xAA; // can_id
                *liar++ = 0xAA; // can_id
                *liar++ = 0; // dlc
                *liar++ = 0x11; // filter_hit
                *liar++ = 0x22; // inc_ovr_err_cnt
                *liar++ = 0x94; // timestamp
                *liar++ = 0x55; // marker
                *liar++ = 0x40; // pkt_type
                *liar++ = 0xB4; // ext id can_id
                *liar++ = 0xAA; // can_id
                *liar++ = 0xA8; // can_id
                *liar++ = 0xAA; // can_id
                *liar++ = 0xAA; // can_id
                // The same fixed status offsets as in Phase I, so code reading the status block
                // sees one layout for both firmware types.
                liar = (byte*)buff + 1;
                liar[52] = 4;  // feature cmd
            }
            {
                // status data
                state.EFLG.data = 0;
                int c;
                c = random.Next(1000);
                if (c > 600)
                {
                    if (c == 995)
                    {
                        // oops, by chance we repaired some things
                        state.TEC = 0;
                    }
                    else
                    {
                        state.TEC++;
                    }
                }
                if (state.TEC >= 96)
                {
                    state.EFLG.TXWAR = true;
                    if (state.TEC >= 128)
                    {
                        state.EFLG.TXEP = true;
                    }
                }
                c = random.Next(1000);
                if (c > 600)
                {
                    if (c == 995)
                    {
                        // Oops, by chance we repaired things.
                        state.REC = 0;
                    }
                    else
                    {
                        state.REC++;
                    }
                }
                if (state.REC >= 96)
                {
                    state.EFLG.RXWAR = true;
                    if (state.REC >= 128)
                    {
                        state.EFLG.RXEP = true;
                    }
                }
                state.EFLG.EWARN = state.EFLG.TXWAR || state.EFLG.RXWAR;

                liar[54] = state.EFLG.data;

                // tec, rec

                liar[55] = state.TEC;
                liar[56] = state.REC;

                // can_stat_reg

                liar[57] = state.can_stat_reg.data;

                // can_ctrl_reg

                liar[58] = state.can_ctrl_reg.data;

                // bus_load

                c = random.Next(100);
                if (c > 95)
                {
                    double bl = random.NextDouble();
                    state.SetBusLoad(bl);
                }
                liar[59] = state.status.data;
                // Paces the simulated reads at about 10 ms each.
                Thread.Sleep(10);
            }

            return IOResult.SUCCESS;
        }

        /// <summary>
        /// Write an outgoing packet
        /// </summary>
        /// <typeparam name="TYPE">The packet type to write</typeparam>
        /// <param name="buff">The buffer to write from.</param>
        /// <returns>Result code.</returns>
        public unsafe IOResult WriteOutgoingPacket<TYPE>(void *buff) where TYPE : struct
        {
            // Assume it is all ok...
            return IOResult.SUCCESS;
        }
    }
}
