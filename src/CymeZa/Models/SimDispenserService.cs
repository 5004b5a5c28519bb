/*
 * Drives a SIM card dispenser through the F32W library over a serial port and reads the ICCID of
 * the card placed in its reader. One lazily created instance owns the device handle. Most device
 * methods log their step, call the library and turn a nonzero return code into
 * InconsistentStateException carrying the library's error text, while an exhausted stock or an
 * undetected card raises NoSimException. startupDispenser connects and resets; the card methods
 * then move a card to the reader, power it and exchange hex-encoded APDU commands, and
 * DispenseCard and EjectCard hand back raw codes instead of throwing.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Configuration;
using CymeZa.Logging;
using CymeZa.Exceptions;
using F32WLib;
using System.Text;

namespace CymeZa.Models
{
    public class SimDispenserService
    {
        private static SimDispenserService _instance;
        private F32WDevice _device;
        /// <summary>
        /// Created on first access and shared for the process, so every caller works with the same
        /// device connection.
        /// </summary>
        public static SimDispenserService Instance => _instance ??= new SimDispenserService();
        private SimDispenserService()
        {
            _device = new F32WDevice();
        }

        /// <summary>
        /// A failed connect propagates to the caller, but a reset failure is only logged, so
        /// startup can finish with the device connected yet not reset.
        /// </summary>
        public void startupDispenser()
        {
            LoggerService.Info("[startupDispenser] Startup del dispenser");
            connect();
            // Two-second pause between opening the port and the first reset command.
            Thread.Sleep(2000);
            try
            {
                reset();
            }
            catch (InconsistentStateException ex)
            {
                LoggerService.Warn($"[startupDispenser] Errore nella fase di reset del dispenser - ignoro la fase di reset: {ex.Message}");
            }
        }
        /// <summary>
        /// Returns at once when the device already reports a connection; otherwise it only checks
        /// that some serial port exists, not that the ComPort setting names one of them, before
        /// connecting.
        /// </summary>
        public void connect()
        {
            LoggerService.Info($"[connect] Tentativo di connessione alla COM ");
            if (_device.IsConnected)
            {
                LoggerService.Info($"[connect] Il dispenser risulta connesso alla porta COM {ConfigurationManager.AppSettings["ComPort"]}");
                return;
            }
            if (SerialPort.GetPortNames().Length == 0)
            {
                LoggerService.Error("[connect] Nessuna porta COM trovata");
                throw new ComPortNotFoundException();
            }

            string comPort = ConfigurationManager.AppSettings["ComPort"];
            LoggerService.Info($"[connect] Tentativo di connessione alla porta {comPort}");
            int ret = _device.Connect(comPort, 0);
            if (ret != 0)
            {
                LoggerService.Error($"[connect] Connessione alla porta {comPort} fallita");
                throw new InconsistentStateException(ReportF32Error(ret));
            }
            LoggerService.Info($"[connect] Connessione alla porta {comPort}avvenuta correttamente");
        }
        /// <summary>
        /// Reports nothing on success: the caller learns the stock state only from exceptions, with
        /// a near-empty hopper merely logged.
        /// </summary>
        public void checkStatus()
        {
            LoggerService.Info("[checkStatus] Verifica dello stato del dispenser");
            F32CardStatus cardStatus = default;
            F32HopperStatus hopperStatus = default;
            F32BinStatus binStatus = default;

            int ret = _device.GetStatus(ref cardStatus, ref hopperStatus, ref binStatus);
            if (ret != 0)
            {
                LoggerService.Warn("[checkStatus] Il dispenser si trova in uno stato inconsistente");
                throw new InconsistentStateException(ReportF32Error(ret));
            }

            // An empty hopper throws NoSimException only when the card status is also empty; any
            // other card status with an empty hopper, or an unknown hopper status, throws
            // InconsistentStateException.
            switch (hopperStatus)
            {
                // HOPPER VUOTO
                case F32HopperStatus.F32Hopper_Empty:
                    //Ma i contenitori sono pieni?
                    switch (cardStatus)
                    {
                        //i contenitori sono vuoti
                        case F32CardStatus.F32Card_Empty:
                            LoggerService.Warn("[checkStatus] Le Sim Card sono terminate");
                            throw new NoSimException("[checkStatus] Nessuna Sim card presente");

                        default:
                            throw new InconsistentStateException("[checkStatus] Errore imprevisto. Attendere assistenza");
                    }


                // AL LIMITE
                case F32HopperStatus.F32Hopper_Near_Empty:
                    LoggerService.Warn("[checkStatus] Poche Sim presenti nel carrello. Occorre rifornire");
                    break;
                // PIENO
                case F32HopperStatus.F32Hopper_Full:
                    break;
                default:
                    throw new InconsistentStateException("[checkStatus] Errore imprevisto. Attendere assistenza");

            }




        }
        /// <summary>
        /// Any nonzero code is logged and rethrown as InconsistentStateException; startupDispenser
        /// catches it and carries on.
        /// </summary>
        public void reset()
        {
            LoggerService.Info("[reset] Tentativo di reset");
            string report = null;
            int ret = _device.Reset(F32ResetAction.F32Reset_None, ref report);
            if (ret != 0)
            {
                LoggerService.Warn($"[reset] Errore nella funzione reset {ReportF32Error(ret)}");
                throw new InconsistentStateException(ReportF32Error(ret));

            }
            LoggerService.Info("[reset] Azione di reset eseguita correttamente");

        }
        /// <summary>
        /// Makes one retry after a one-second pause; only a second failure throws, so a single
        /// transient error is absorbed.
        /// </summary>
        public void moveCartToICCID()
        {
            LoggerService.Info("[moveCartToICCID] Tentativo di spostamento dell Sim nel lettore ICCID");
            int ret = _device.MoveCardToICCPos();
            if (ret != 0)
            {
                LoggerService.Warn("[moveCartToICCID] Primo tentativo di spostamento dell Sim nel lettore ICCID fallito. Ritento");
                Thread.Sleep(1000);
                ret = _device.MoveCardToICCPos();
                if (ret != 0)
                {
                    LoggerService.Warn($"[moveCartToICCID] Secondo tentativo: Errore nello spostamento dell Sim nel lettore ICCID");
                    throw new InconsistentStateException(ReportF32Error(ret));
                }
                else
                    LoggerService.Info("[moveCartToICCID] Spostamento dell Sim nel lettore ICCID avvenuto correttamente al secondo tentativo");
            }

        }


        /// <summary>
        /// Sends one hex-encoded command with the T0 protocol and returns the response as
        /// dash-separated hex such as 12-AB; with isICCID set, the response goes through
        /// ConvertHexStringToICCID and its first six digits are dropped.
        /// </summary>
        public String executeCommand(String command, bool isICCID)
        {
            LoggerService.Info($"[executeCommand] Tentativo di esecuzione del comando {command}");
            byte[] aL_Command = StringToByteArray(command);
            byte[] aL_Response = null;
            
            int ret = _device.ICCTransmitT0(aL_Command, ref aL_Response);
            if (ret != 0)
            {
                LoggerService.Warn($"[executeCommand] Errore nella esecuzione del comando {command}");
                throw new InconsistentStateException(ReportF32Error(ret));
            }

            if (isICCID)
                return ConvertHexStringToICCID(BitConverter.ToString(aL_Response)).Substring(6);
            else
                return BitConverter.ToString(aL_Response);

        }

        /// <summary>
        /// Sends three commands in order, pausing a second after each; the first response must
        /// begin with byte 9F or the read stops with InconsistentStateException, and the third
        /// response is converted into digits. The result drops the first six digits, like
        /// executeCommand with isICCID set.
        /// </summary>
        public string readICCD()
        {
            LoggerService.Debug("[readICCD] Tentativo di lettura del codice ICCID");
            string sL_Answer = string.Empty;
            string sL_Iccid = string.Empty;

            string[] aL_Commands = new string[3];
            aL_Commands[0] = "A0A40000023F00"; //Select MF
            aL_Commands[1] = "A0A40000022FE2"; //Select EF_ICCID
            aL_Commands[2] = "A0B000000A"; //Read EF_ICCID

            for (int t_B_I_Loop = 0; t_B_I_Loop < aL_Commands.Length; t_B_I_Loop++)
            {
                LoggerService.Debug($"Entro nel ciclo dei comandi apdu");
                byte[] aL_Command = StringToByteArray(aL_Commands[t_B_I_Loop]);
                byte[] aL_Response = null;

                int ret = _device.ICCTransmitT0(aL_Command, ref aL_Response);
                if (ret != 0)
                {
                    LoggerService.Debug($"i= {t_B_I_Loop.ToString()} - ret = {ret}");
                    throw new InconsistentStateException(ReportF32Error(ret));
                }

                if (t_B_I_Loop == 0)
                {

                    // Check responce of first command
                    if (!BitConverter.ToString(aL_Response).Substring(0, 2).Equals("9F"))
                    {
                        throw new InconsistentStateException("Nessun ICCID presente");
                    }
                }
                else if (t_B_I_Loop == 1)
                    sL_Answer = BitConverter.ToString(aL_Response);
                else
                    sL_Iccid = ConvertHexStringToICCID(BitConverter.ToString(aL_Response));
                Thread.Sleep(1000);
            }
            LoggerService.Debug("comandi apdu eseguiti");
            LoggerService.Debug("esco da readICCD");
            return sL_Iccid.Substring(6);
        }

        /// <summary>
        /// Turns dash-separated hex into a digit string by emitting each byte's low nibble before
        /// its high one, skipping F nibbles and the last two bytes. For 98-10-32-F4-90-00 the first
        /// four bytes give 89, 01, 23 and 4, so the result is 8901234.
        /// </summary>
        private string ConvertHexStringToICCID(string hexInput)
        {
            string[] bytes = hexInput.Split('-');
            StringBuilder sb = new StringBuilder();

            for (int t_B_I_Loop = 0; t_B_I_Loop < (bytes.Length - 2); t_B_I_Loop++)
            {
                string byteHex = bytes[t_B_I_Loop];

                if (byteHex.Length != 2)
                    throw new ArgumentException("Input non valido: ogni byte deve essere di 2 caratteri");

                char c1 = byteHex[0];
                char c2 = byteHex[1];

                // The 'F' checks rely on uppercase hex, which BitConverter.ToString produces.
                if (c1 == 'F' && c2 == 'F')
                    continue;

                if (c2 != 'F')
                    sb.Append(c2);

                if (c1 != 'F')
                    sb.Append(c1);

            }

            return sb.ToString();
        }

        /// <summary>
        /// Powers the reader with one retry after a second; even when the call succeeds, a card not
        /// detected in the reader throws NoSimException.
        /// </summary>
        public void iccPowerOn()
        {
            LoggerService.Info("[iccPowerOn] Tentativo di attivazione del sensore di lettura ICCID");
            bool pb_CardDetected = false;
            byte[] aL_AtrBuffer = null;

            int ret = _device.ICCPowerOn(ref pb_CardDetected, ref aL_AtrBuffer);
            if (ret != 0)
            {
                LoggerService.Warn("[iccPowerOn] Primo tentativo di attivazione del sensore di lettura ICCID fallito. Ritento");
                Thread.Sleep(1000);
                ret = _device.ICCPowerOn(ref pb_CardDetected, ref aL_AtrBuffer);
                if (ret != 0)
                {
                    LoggerService.Warn("[iccPowerOn] Secondo tentativo di attivazione del sensore di lettura ICCID fallito");
                    throw new InconsistentStateException(ReportF32Error(ret));
                }
            }
            if (!pb_CardDetected)
                throw new NoSimException("[iccPowerOn] Nessuna SIM rilevata nel lettore ICCID");
        }

        /// <summary>
        /// Turns a hex string such as A0B0 into the bytes 0xA0 and 0xB0 by parsing each pair
        /// starting at an even index; it expects an even number of hex digits and no separators.
        /// </summary>
        private byte[] StringToByteArray(String hex)
        {
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .ToArray();
        }

        /// <summary>
        /// Returns the library code unchanged and throws nothing; the caller must check it, since
        /// the other methods here treat any nonzero code as failure.
        /// </summary>
        public int DispenseCard()
        {
            return _device.Dispense();
        }

        /// <summary>
        /// Same raw-code contract as DispenseCard.
        /// </summary>
        public int EjectCard()
        {
            return _device.Eject();

        }

        
        #region utils
        /// <summary>
        /// Maps a library return code to its text through the static F32WDevice.err2str, used as
        /// the exception message throughout.
        /// </summary>
        private string ReportF32Error(int ret)
        {
            return F32WDevice.err2str(ret);
        }
        #endregion    
    }
}
