// Stand-in per la libreria del fornitore del dispenser F32W (F32WLib), senza dispositivo collegato.
// Il caricatore (hopper) è un file di testo indicato dalla variabile d'ambiente F32W_HOPPER,
// un ICCID per riga; il lettore chip tiene al più una SIM. Ogni chiamata rende 0 o un codice d'errore.
using System;
using System.IO;
using System.Linq;

namespace F32WLib
{
    public enum F32CardStatus { F32Card_Empty, F32Card_Present }

    public enum F32HopperStatus { F32Hopper_Empty, F32Hopper_Near_Empty, F32Hopper_Full }

    public enum F32BinStatus { F32Bin_Empty }

    public enum F32ResetAction { F32Reset_None }

    public class F32WDevice
    {
        private const int ErrPort = 1, ErrNotConnected = 2, ErrHopperEmpty = 3, ErrNoCard = 4, ErrCommand = 5;
        private const int NearEmptyLimit = 5;

        private string? _cardInReader;
        private bool _powered;
        private string? _selectedFile;

        public bool IsConnected { get; private set; }

        public int Connect(string port, int baud)
        {
            if (string.IsNullOrEmpty(port))
                return ErrPort;
            IsConnected = true;
            return 0;
        }

        public int GetStatus(ref F32CardStatus card, ref F32HopperStatus hopper, ref F32BinStatus bin)
        {
            if (!IsConnected)
                return ErrNotConnected;
            int count = ReadHopper().Length;
            hopper = count == 0 ? F32HopperStatus.F32Hopper_Empty
                : count < NearEmptyLimit ? F32HopperStatus.F32Hopper_Near_Empty
                : F32HopperStatus.F32Hopper_Full;
            card = count == 0 && _cardInReader == null ? F32CardStatus.F32Card_Empty : F32CardStatus.F32Card_Present;
            bin = F32BinStatus.F32Bin_Empty;
            return 0;
        }

        public int Reset(F32ResetAction action, ref string? report)
        {
            if (!IsConnected)
                return ErrNotConnected;
            _powered = false;
            report = _cardInReader == null ? "Lettore vuoto" : "SIM nel lettore";
            return 0;
        }

        public int MoveCardToICCPos()
        {
            if (!IsConnected)
                return ErrNotConnected;
            if (_cardInReader != null)
                return 0;
            string[] hopper = ReadHopper();
            if (hopper.Length == 0)
                return ErrHopperEmpty;
            _cardInReader = hopper[0];
            File.WriteAllLines(HopperPath!, hopper.Skip(1));
            return 0;
        }

        public int ICCPowerOn(ref bool cardDetected, ref byte[]? atr)
        {
            if (!IsConnected)
                return ErrNotConnected;
            cardDetected = _cardInReader != null;
            if (!cardDetected)
                return ErrNoCard;
            _powered = true;
            _selectedFile = null;
            atr = new byte[] { 0x3B, 0x02, 0x14, 0x50 };
            return 0;
        }

        public int ICCTransmitT0(byte[] command, ref byte[]? response)
        {
            if (!IsConnected)
                return ErrNotConnected;
            if (!_powered || _cardInReader == null)
                return ErrNoCard;
            string apdu = Convert.ToHexString(command);
            if (apdu is "A0A40000023F00" or "A0A40000022FE2")
            {
                _selectedFile = apdu[^4..];
                response = new byte[] { 0x9F, (byte)(_selectedFile == "3F00" ? 0x22 : 0x0F) };
                return 0;
            }
            if (apdu == "A0B000000A" && _selectedFile == "2FE2")
            {
                // ICCID in BCD con le cifre di ogni byte invertite, completato con F
                string digits = _cardInReader.PadRight(20, 'F');
                response = Enumerable.Range(0, 10)
                    .Select(i => Convert.ToByte($"{digits[2 * i + 1]}{digits[2 * i]}", 16))
                    .Concat(new byte[] { 0x90, 0x00 })
                    .ToArray();
                return 0;
            }
            return ErrCommand;
        }

        public int Dispense()
        {
            int ret = MoveCardToICCPos();
            return ret != 0 ? ret : Eject();
        }

        public int Eject()
        {
            if (!IsConnected)
                return ErrNotConnected;
            if (_cardInReader == null)
                return ErrNoCard;
            _cardInReader = null;
            _powered = false;
            return 0;
        }

        public static string err2str(int code)
        {
            return code switch
            {
                0 => "Nessun errore",
                ErrPort => "Porta seriale non valida",
                ErrNotConnected => "Dispenser non connesso",
                ErrHopperEmpty => "Caricatore vuoto",
                ErrNoCard => "Nessuna SIM nel lettore",
                ErrCommand => "Comando non riconosciuto dalla SIM",
                _ => $"Errore sconosciuto ({code})"
            };
        }

        private static string? HopperPath => Environment.GetEnvironmentVariable("F32W_HOPPER");

        private static string[] ReadHopper()
        {
            string? path = HopperPath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return Array.Empty<string>();
            return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
        }
    }
}
