// Stand-in for the game's Flic plug-in, com.tordalor.bike.flicbuttonservice.FlicManageur (a Flic
// Bluetooth button), and for its screen com.tordalor.bike.flicbuttonservice.ButtonManagerActivity (a
// class handle only). Grabbing a button finds one about a second later, on the devices' clock (see
// DeviceClock.cs), at "80:E4:DA:70:11:22", named "Flic F012345", and connects to it;
// connectToBoutonAvecAdresse connects to the given address. While a button is connected, the presses
// that the stand-in-only Press gives it (the host's `flic` command, or a test) are counted.
using System;
using Android;
using UnityEngine;

namespace com.tordalor.bike.flicbuttonservice
{
    public class FlicManageur
    {
        /// <summary>Stand-in only: the address of the button that a grab finds.</summary>
        public const string FoundAddress = "80:E4:DA:70:11:22";
        /// <summary>Stand-in only: the name of the button that a grab finds.</summary>
        public const string FoundName = "Flic F012345";

        static readonly PendingScan s_Grab = new PendingScan();
        static int s_BoutonTrouve;
        static string s_ButtonId = "";
        static string s_NomBouton = "";
        static bool s_Connected;
        static string s_SavedButtonId;

        static FlicManageur() { Engine.AddResetHook(Reset); }

        static void Reset()
        {
            instance = null;
            s_Grab.Cancel();
            s_BoutonTrouve = 0;
            s_ButtonId = "";
            s_NomBouton = "";
            s_Connected = false;
            s_SavedButtonId = null;
            nbClics = nbDbleClics = nbHold = 0;
        }

        /// <summary>Completes the grab whose time has come: the button is found and connected.</summary>
        static void Poll()
        {
            if (s_Grab.Completes())
            {
                s_BoutonTrouve = 1;
                s_ButtonId = FoundAddress;
                s_NomBouton = FoundName;
                s_Connected = true;
            }
        }

        static void Grab()
        {
            Poll();
            s_BoutonTrouve = 0;
            s_Grab.Start();
        }

        // ------------------------------------------------------------ static members (Java statics)

        /// <summary>The manager made by createInstance.</summary>
        public static FlicManageur instance;

        /// <summary>Single clicks, double clicks and holds counted since the start.</summary>
        public static int nbClics, nbDbleClics, nbHold;

        /// <summary>Makes the manager, with the address of the button to use ("" when none is known).</summary>
        public static void createInstance(string buttonAddress)
        {
            Poll();
            s_ButtonId = buttonAddress ?? "";
            instance = new FlicManageur();
        }

        /// <summary>The address of the button to use.</summary>
        public static void setButtonId(string buttonAddress)
        {
            Poll();
            s_ButtonId = buttonAddress ?? "";
        }

        /// <summary>Opens the Flic app's button picker; a button is found about a second later.</summary>
        public static void grabButtonActivity() { Grab(); }

        /// <summary>Grabs a button; one is found about a second later.</summary>
        public static void grabButton() { Grab(); }

        /// <summary>Scans for a button to connect to; one is found about a second later.</summary>
        public static void manualConnect() { Grab(); }

        /// <summary>Connects to the button at that address (nothing happens for "").</summary>
        public static void connectToBoutonAvecAdresse(string buttonAddress)
        {
            Poll();
            if (string.IsNullOrEmpty(buttonAddress)) return;
            s_ButtonId = buttonAddress;
            s_Connected = true;
        }

        public static void disconnectFromBouton()
        {
            Poll();
            s_Grab.Cancel();
            s_Connected = false;
        }

        /// <summary>1 once a grab found a button, until boutonSauvegarde or the next grab.</summary>
        public static int boutonTrouve { get { Poll(); return s_BoutonTrouve; } }
        /// <summary>The button's address.</summary>
        public static string buttonId { get { Poll(); return s_ButtonId; } }
        /// <summary>The found button's name.</summary>
        public static string nomBouton { get { Poll(); return s_NomBouton; } }

        // ------------------------------------------------------------ stand-in only

        /// <summary>
        /// Stand-in only: the player presses the button: kind "click", "double" or "hold". Counted
        /// only while a button is connected; returns whether it was.
        /// </summary>
        public static bool Press(string kind)
        {
            Poll();
            string k = (kind ?? "").Trim().ToLowerInvariant();
            if (k != "click" && k != "double" && k != "hold")
                throw new ArgumentException("Press: kind is \"click\", \"double\" or \"hold\", not \"" + kind + "\"", "kind");
            if (!s_Connected) return false;
            if (k == "click") nbClics++;
            else if (k == "double") nbDbleClics++;
            else nbHold++;
            return true;
        }

        /// <summary>Stand-in only: whether a button is connected.</summary>
        public static bool Connected { get { Poll(); return s_Connected; } }
        /// <summary>Stand-in only: the address that boutonSauvegarde kept (null: none).</summary>
        public static string SavedButtonId { get { return s_SavedButtonId; } }

        // ------------------------------------------------------------ instance members

        FlicManageur() { }

        public void setContext(object context) { }

        /// <summary>Keeps the found button; the found flag goes down.</summary>
        public void boutonSauvegarde()
        {
            Poll();
            if (s_BoutonTrouve > 0) s_SavedButtonId = s_ButtonId;
            s_BoutonTrouve = 0;
        }
    }

    /// <summary>The Flic button manager screen: the scripts only take a handle on the class.</summary>
    public class ButtonManagerActivity
    {
        ButtonManagerActivity() { }
    }
}
