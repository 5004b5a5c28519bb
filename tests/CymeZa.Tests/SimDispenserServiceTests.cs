/*
 * Runs the singleton SimDispenserService against the F32W library by pointing F32W_HOPPER at a
 * temp file that lists one ICCID per line. The singleton and the environment variable are shared
 * by the whole process, so test parallelisation is disabled for the assembly. Each test's
 * constructor restarts the dispenser and empties the reader before the test loads the hopper.
 */
using CymeZa.Exceptions;
using CymeZa.Models;
using F32WLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CymeZa.Tests;

public class SimDispenserServiceTests
{
    private const string FirstIccid = "8939880000000012345";
    /// <summary>
    /// FirstIccid has 19 digits and is padded to 20 when read; SecondIccid already has 20.
    /// </summary>
    private const string SecondIccid = "89398800000000678901";
    /// <summary>
    /// GetTempFileName creates the file empty, so the hopper exists but holds no SIM until
    /// LoadHopper writes to it.
    /// </summary>
    private readonly string _hopper = Path.GetTempFileName();
    private readonly SimDispenserService _dispenser = SimDispenserService.Instance;

    public SimDispenserServiceTests()
    {
        Environment.SetEnvironmentVariable("F32W_HOPPER", _hopper);
        _dispenser.startupDispenser();
        // Ejecting from an empty reader returns an error code, which is ignored here.
        _dispenser.EjectCard(); // il lettore parte vuoto
    }

    private void LoadHopper(params string[] iccids) => File.WriteAllLines(_hopper, iccids);

    // La sequenza di MainViewModel.LeggiIccidDaDispenserAsync
    private string ReadIccidAsViewModel()
    {
        _dispenser.startupDispenser();
        _dispenser.moveCartToICCID();
        _dispenser.iccPowerOn();
        _dispenser.executeCommand("A0A40000023F00", false);
        _dispenser.executeCommand("A0A40000022FE2", false);
        return _dispenser.executeCommand("A0B000000A", true);
    }

    [Fact]
    public void ReadsIccidLessItsFirstSixDigitsThenEjectsAndDispenses()
    {
        LoadHopper(FirstIccid, SecondIccid, FirstIccid);

        // The service drops the first six digits, so "8939880000000012345" reads as
        // "0000000012345".
        Assert.Equal(FirstIccid.Substring(6), ReadIccidAsViewModel());
        Assert.Equal(FirstIccid.Substring(6), _dispenser.readICCD());
        Assert.Equal(0, _dispenser.EjectCard());

        // After the eject, the next read takes the second hopper line.
        Assert.Equal(SecondIccid.Substring(6), ReadIccidAsViewModel());
        Assert.Equal(0, _dispenser.EjectCard());

        // DispenseCard takes the third and last line, so the hopper file is left empty and the
        // next dispense returns a nonzero code.
        Assert.Equal(0, _dispenser.DispenseCard());
        Assert.Empty(File.ReadAllLines(_hopper));
        Assert.NotEqual(0, _dispenser.DispenseCard());
    }

    [Fact]
    public void CheckStatusTellsFullFromEmptyAndFromAStrayCard()
    {
        // Five lines count as a full hopper, so checkStatus must not throw.
        LoadHopper(Enumerable.Repeat(FirstIccid, 5).ToArray());
        _dispenser.checkStatus();

        LoadHopper(FirstIccid);
        // With the only SIM moved into the reader, the hopper is empty but a card is present,
        // which the service rejects as inconsistent.
        _dispenser.moveCartToICCID();
        Assert.Throws<InconsistentStateException>(() => _dispenser.checkStatus());

        _dispenser.EjectCard();
        Assert.Throws<NoSimException>(() => _dispenser.checkStatus());
    }

    [Fact]
    public void FailedCallsCarryTheDeviceErrorText()
    {
        LoadHopper();
        var move = Assert.Throws<InconsistentStateException>(() => _dispenser.moveCartToICCID());
        var command = Assert.Throws<InconsistentStateException>(() => _dispenser.executeCommand("A0A40000023F00", false));

        // Lo stesso stato su un secondo dispositivo dà i codici da tradurre
        var device = new F32WDevice();
        device.Connect("COM3", 0);
        byte[]? response = null;
        Assert.Equal(F32WDevice.err2str(device.MoveCardToICCPos()), move.Message);
        Assert.Equal(F32WDevice.err2str(device.ICCTransmitT0(new byte[] { 0xA0 }, ref response)), command.Message);
        // An empty hopper and an unpowered reader give different codes, so this confirms the
        // messages follow the codes.
        Assert.NotEqual(move.Message, command.Message);
    }
}
