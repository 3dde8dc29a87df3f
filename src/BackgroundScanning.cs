/*
 * Holds the state for a background sensor scan. It keeps button and text arrays for listing found
 * ANT and Bluetooth devices, ANT channel settings with the device and channel handles of
 * ANT_Managed_Library, and entry points of the native VisualBGLibExe library. The native sensor
 * getters take an index, and the name and address getters return raw pointers, not managed
 * strings.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using ANT_Managed_Library;
using UnityEngine.UI;
using UnityEngine;
using SA.Android.App;
using SA.Android.Content;
using SA.Android.Manifest;
using SA.Android.Content.Pm;
using SA.Android.SupportV4.App;

public class BackgroundScanning : MonoBehaviour
{
    public Button[] boutons;
    public Button[] boutonsBluetooth;
    public Text[] bluetoothNoms;
    public Text[] bluetoothMacs;
    public Text[] bluetoothTypes;
    public int[] antId;
    public InputField[] differentOutputs;
    public int selectedoutput;

    [DllImport("VisualBGLibExe")]
    private static extern void wstopBandService();

    /// <summary>
    /// Public default of 11, the same value USER_DEVICETYPE starts with.
    /// </summary>
    public int deviceType = 11;
    private readonly byte USER_ANT_CHANNEL = 0;
    private readonly ushort USER_DEVICENUM = 0;
    public byte USER_TRANSTYPE;
    private readonly byte USER_NETWORK_NUM = 0;
    public byte USER_DEVICETYPE = 11;
    private readonly byte USER_RADIOFREQ = 57;
    public ushort USER_CHANNELPERIOD = 8182;

    private readonly byte[] USER_NETWORK_KEY = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
    byte[] txBuffer = new byte[8];
    string[] manufacturers;

    public bool isExtended;

    /// <summary>
    /// Takes a type number and an address string, the same pair the band createInstance calls in
    /// ANT_Search receive.
    /// </summary>
    [DllImport("VisualBGLibExe")]
    private static extern void wcreateInstance(int strideType, string btleAddress);

    /// <summary>
    /// Returns a pointer into native memory for entry numm; reading it as text needs a Marshal
    /// conversion.
    /// </summary>
    [DllImport("VisualBGLibExe")]
    private static extern IntPtr getwNomSensor(int numm);

    [DllImport("VisualBGLibExe")]
    private static extern IntPtr getwAddressSensor(int numm);

    [DllImport("VisualBGLibExe")]
    private static extern int getwTypeSensor(int numm);

    [DllImport("VisualBGLibExe")]
    private static extern void wScanForDevices();
    [DllImport("VisualBGLibExe")]
    private static extern int getwIndiceScan();
    [DllImport("VisualBGLibExe")]
    private static extern int getwBlueGigaDeviceFound();

    public ANT_Managed_Library.ANT_ChannelID[] resultatScanning;

    public int[] tableauConstructeurs;

    public SettingsScript settingsObject;

    private ANT_Device device0;
    private ANT_Channel channel0;
    private ANT_Channel[] channel1;
    private ANT_ReferenceLibrary.ChannelType channelType;
    private ANT_ReferenceLibrary.ChannelTypeExtended channelTypeExt;
    public ANT_ChannelID chanID;
    public ANT_Response respID;
    private bool bDone;
    private bool bDisplay;
    private bool bBroadcasting;
    private int frequence;
    private int iIndex;
    int compteuri = 0;

    bool isScanningBluetooth = false;
    Thread myThread;
    bool myThreadIsRunning = false;
}
