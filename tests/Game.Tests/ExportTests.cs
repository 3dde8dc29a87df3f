using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Servers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The end-of-race export (J34-J37): the FIT file, the mail and Strava, against the servers' stand-ins.</summary>
    public class ExportTests : GameTest
    {
        static string Info { get { return Play.Info; } }
        /// <summary>
        /// This is the file the game writes at the finish; the mail attachment and the Strava
        /// upload must hold these same bytes.
        /// </summary>
        string FitPath { get { return Path.Combine(DataPath, "Activity1.fit"); } }

        public ExportTests()
        {
            // Runs before each test so Strava's processing result is available at once and uploads
            // resolve within the tests' short waits.
            Store.StravaProcessingDelay = TimeSpan.Zero;
            Host.Browser.Start();
        }

        /// <summary>A player of the game's server, logged in at the menu, with these settings on the server.</summary>
        static void LoggedIn(string mail = "", bool sendMail = false, string stravaToken = null)
        {
            // The settings go on the server record before the menu starts, so the log-in brings
            // them to the device. strava_upload_active is true only when a token is given.
            Store.AddUser("bob", "s3cret", mail);
            Store.SetUserFields("bob", new JsonObject
            {
                ["send_f_i_t_per_mail"] = sendMail, ["strava_upload_active"] = stravaToken != null, ["strava_token"] = stravaToken,
            });
            Play.StartMenu();
            Play.LogIn("bob", "s3cret");
            Assert.True(Preferences.Instance.userLoggedIn);
        }

        /// <summary>The messages of a FIT file (global number; field number to raw value), its header and CRCs checked.</summary>
        static List<KeyValuePair<int, Dictionary<int, uint>>> ReadFit(byte[] f)
        {
            // Header layout per the FIT format: byte 0 is the header size, bytes 4 to 7 the
            // little-endian data size, and bytes 8 to 11 the ".FIT" tag.
            Assert.Equal(".FIT", Encoding.ASCII.GetString(f, 8, 4));
            // Data ends at header size plus data size, followed by two CRC bytes; e.g. a 14-byte
            // header and 100 data bytes give end 114 and a 116-byte file.
            int end = f[0] + BitConverter.ToInt32(f, 4);
            Assert.Equal(end + 2, f.Length);
            // A CRC-16 run over bytes that end with their own CRC gives 0, so these two lines
            // check the header's CRC and the whole file's.
            Assert.Equal(0, Crc(f, f[0]));
            Assert.Equal(0, Crc(f, f.Length));
            // Maps a local message type (low four bits of a record header) to its global message
            // number and its field triples (number, size, base type).
            Dictionary<int, KeyValuePair<int, byte[]>> definitions = new Dictionary<int, KeyValuePair<int, byte[]>>();
            List<KeyValuePair<int, Dictionary<int, uint>>> messages = new List<KeyValuePair<int, Dictionary<int, uint>>>();
            for (int p = f[0]; p < end;)
            {
                byte h = f[p++];
                // Bit 0x40 marks a definition message. Its global number is read little-endian
                // from bytes 2 and 3 after the header, the field count from byte 4, then three
                // bytes per field.
                if ((h & 0x40) != 0)
                {
                    int n = f[p + 4];
                    definitions[h & 15] = new KeyValuePair<int, byte[]>(f[p + 2] | f[p + 3] << 8, f.Skip(p + 5).Take(3 * n).ToArray());
                    p += 5 + 3 * n;
                    continue;
                }
                // A data message is decoded with the latest definition for its local type; a local
                // type never defined throws KeyNotFoundException.
                KeyValuePair<int, byte[]> d = definitions[h & 15];
                Dictionary<int, uint> fields = new Dictionary<int, uint>();
                for (int i = 0; i < d.Value.Length; i += 3)
                {
                    uint v = 0;
                    // Values are read little-endian into a uint, one byte per size unit, so the
                    // parser holds for fields of up to four bytes; the base type is not consulted.
                    for (int k = 0; k < d.Value[i + 1]; k++) v |= (uint)f[p++] << 8 * k;
                    fields[d.Value[i]] = v;
                }
                messages.Add(new KeyValuePair<int, Dictionary<int, uint>>(d.Key, fields));
            }
            return messages;
        }

        /// <summary>
        /// The FIT CRC-16: a bitwise form with polynomial 0xA001, starting at 0, over the first n
        /// bytes.
        /// </summary>
        static int Crc(byte[] b, int n)
        {
            int c = 0;
            for (int i = 0; i < n; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? c >> 1 ^ 0xA001 : c >> 1;
            }
            return c;
        }

        /// <summary>A level raced in real time (the FIT file samples the clock), with a change of sensor readings on the way.</summary>
        static void RaceInRealTime(Niveau n, string sensor, Action halfway = null)
        {
            Do("sensor " + sensor);
            // Race time must pass 2.5 s before the halfway action, so the first records carry the
            // first reading and the later ones the second.
            Play.RunUntil(() => n.ftemps_course > 2.5f, 15f);
            if (halfway != null) halfway();
            Play.RunUntil(() => Play.Me.arrive, 10f);
        }

        [Fact]
        public void J34_TheFitFileHoldsTheRunOneRecordASecond()
        {
            // The strap is on so records carry heart rate, and real time spaces the records by the
            // clock.
            PlayerPrefs.SetInt("HRActive", 1);
            Engine.RealTime = true;
            Niveau n = Play.Level();
            // The second sensor value is the strap's reading: 150 at first, 0 after the halfway
            // change.
            RaceInRealTime(n, "20 150", () => Do("sensor 20 0"));
            List<KeyValuePair<int, Dictionary<int, uint>>> fit = ReadFit(File.ReadAllBytes(FitPath));
            // The first message is the file id (global 0) with fixed field values. It is followed
            // by the session (18), whose field 5 is 1 for this run, and then only records (20).
            Assert.Equal(new Dictionary<int, uint> { [0] = 4, [1] = 15, [2] = 22, [3] = 1234 }, fit[0].Value);
            Assert.Equal(0, fit[0].Key);
            Assert.Equal(18, fit[1].Key);
            Assert.Equal(1u, fit[1].Value[5]);
            Dictionary<int, uint>[] records = fit.Skip(2).Select(m => { Assert.Equal(20, m.Key); return m.Value; }).ToArray();
            Assert.InRange(records.Length, 4, 6);
            // Field 253 is the timestamp and field 5 the distance: each record is 1 to 2 s after
            // the previous one and strictly farther.
            for (int i = 1; i < records.Length; i++)
            {
                Assert.InRange(records[i][253] - records[i - 1][253], 1u, 2u);
                Assert.True(records[i][5] > records[i - 1][5]);
            }
            // The first timestamp, converted to FIT time through the Dynastream library, falls
            // within 8 s before now.
            Assert.InRange(records[0][253], new Dynastream.Fit.DateTime(DateTime.Now).GetTimeStamp() - 8, new Dynastream.Fit.DateTime(DateTime.Now).GetTimeStamp());
            // Distance is stored in hundredths of a metre, so 7000 to 10000 means 70 to 100 m at
            // the last record.
            Assert.InRange(records.Last()[5], 7000u, 10000u);
            // The heart rate while the strap read one, then none (not the last one repeated); no power for a foot pod.
            Assert.Equal(150u, records[0][3]);
            // After the reading drops to 0, the last record has no field 3 at all.
            Assert.False(records.Last().ContainsKey(3));
            Assert.All(records, r => Assert.False(r.ContainsKey(7)));
            NoScriptErrors();
        }

        [Fact]
        public void PowerIsWrittenForThePowerTypesAndTheRideAsCycling()
        {
            Preferences.Instance.ridingMode = true;
            Engine.RealTime = true;
            // Stride type 5 in riding mode: session field 5 is 2, and every record carries power
            // 735 in field 7 and no heart rate.
            Niveau n = Play.Level("Track", "100", 5);
            RaceInRealTime(n, "10");
            List<KeyValuePair<int, Dictionary<int, uint>>> fit = ReadFit(File.ReadAllBytes(FitPath));
            Assert.Equal(2u, fit[1].Value[5]);
            Dictionary<int, uint>[] records = fit.Skip(2).Select(m => m.Value).ToArray();
            Assert.NotEmpty(records);
            Assert.All(records, r => Assert.Equal(735u, r[7]));
            Assert.All(records, r => Assert.False(r.ContainsKey(3)));
            // Riding distances are written 2.5 times the running ones.
            Assert.InRange(records.Last()[5] / 2.5, 4000, 10000);
            NoScriptErrors();
        }

        [Fact]
        public void J35_TheFitFileIsMailedToThePlayer()
        {
            // Mail is on and the server account has an address; Strava stays off.
            LoggedIn("bob@example.org", sendMail: true);
            Play.Level();
            Play.Finish();
            // The mail is sent in the background, so the Store is polled for up to 20 s.
            Assert.True(Store.WaitUntilAsync(() => Store.Mails.Count > 0, TimeSpan.FromSeconds(20)).Result, "no mail");
            ReceivedMail m = Store.Mails.Single();
            Assert.Equal("workouts@fitness-games.example", m.AuthenticatedUser);
            Assert.Equal("workouts@fitness-games.example", m.From);
            Assert.Equal(new[] { "bob@example.org" }, m.To);
            // The subject ends with today's date as day/month/year, taken from the test machine's
            // clock.
            Assert.Equal("Your Arcade Fitness Workout " + DateTime.Now.ToString("dd/MM/yyyy"), m.Subject);
            Assert.Equal("Activity1.fit", m.Attachments.Single().FileName);
            Assert.Equal(File.ReadAllBytes(FitPath), m.Attachments.Single().Content);
            // The end-of-game marker records the mail as sent, and there is no Strava upload
            // without a token.
            Play.RunUntil(() => Play.InGame.temoinFinJeu.mailSend, 1f);
            Assert.Empty(Store.StravaUploads);

            // Replayed with a mail server that refuses the game's account: no mail, and the mail step still ends.
            Store.SetMailAccount(Store.DefaultMailUser, "changed");
            Do("call Interface MainMenuControl.replayLocalGame");
            Play.Finish();
            StravaMailService ssm = Play.Me.GetComponent<StravaMailService>();
            // mailDone still becomes true although the send is refused, and the Store holds only
            // the first mail.
            Assert.True(Store.WaitUntilAsync(() => ssm.mailDone, TimeSpan.FromSeconds(20)).Result, "the mail step never ended");
            Assert.Single(Store.Mails);
            NoScriptErrors();
        }

        [Fact]
        public void J36_TheRaceIsUploadedToStrava()
        {
            StravaToken token = Store.IssueStravaToken();
            LoggedIn(stravaToken: token.AccessToken);
            Play.Level();
            Play.Finish();
            // Success is read from the info text. The upload carries the linked token, the FIT
            // bytes, the run type and a name starting with the level's name and "FL".
            Play.RunUntil(() => Info == "Activity successfully uploaded on Strava", 5f);
            StravaUpload u = Store.StravaUploads.Single();
            Assert.Equal(token.AccessToken, u.AccessToken);
            Assert.Equal("fit", u.DataType);
            Assert.Equal("run", u.ActivityType);
            Assert.StartsWith("Arcade Fitness " + Preferences.numNiveauToNom(1) + " FL", u.Name);
            Assert.Equal(File.ReadAllBytes(FitPath), u.File);
            Assert.NotNull(u.ActivityId);
            // The marker records the upload, and no mail goes out when mail is off.
            Play.RunUntil(() => Play.InGame.temoinFinJeu.stravaUpload, 3f);
            Assert.Empty(Store.Mails);
            NoScriptErrors();
        }

        [Fact]
        public void J36_QuittingARaceUploadsItThenLeaves()
        {
            LoggedIn(stravaToken: Store.IssueStravaToken().AccessToken);
            Niveau n = Play.Level();
            Do("sensor 5");
            Play.RunUntil(() => n.ftemps_course > 3f, 15f);
            // Quitting mid-race and then asking to save to Strava uploads the partial race under
            // the bare name "Arcade Fitness", then returns to the menu.
            Do("call Interface MainMenuControl.quitterJeuLocal");
            Do("call Interface MainMenuControl.verifierSiEnregistrerStrava");
            Play.RunUntil(() => Info == "Activity successfully uploaded on Strava", 5f);
            Assert.Equal("Arcade Fitness", Store.StravaUploads.Single().Name);
            Play.RunUntil(() => Engine.ActiveScene == Host.Scenes.Menu, 3f);
            NoScriptErrors();
        }

        [Fact]
        public void J36_QuittingAfterTheFinishUploadsAgainThenLeaves()
        {
            LoggedIn(stravaToken: Store.IssueStravaToken().AccessToken);
            Play.Level();
            Play.Finish();
            StravaMailService strava = Play.Me.GetComponent<StravaMailService>();
            // Waits until the upload made at the finish has been handled, so the call below starts
            // a second upload instead of overlapping the first.
            Play.RunUntil(() => strava.stravaDoneTraite, 5f);
            Do("call Interface MainMenuControl.verifierSiEnregistrerStrava");
            Play.RunUntil(() => Engine.ActiveScene == Host.Scenes.Menu, 10f);
            // There are two uploads: one at the finish and one on leaving.
            Assert.Equal(2, Store.StravaUploads.Count);
            NoScriptErrors();
        }

        [Fact]
        public void J37_LinkingStravaStoresTheTokenAndUploads()
        {
            LoggedIn();
            Play.Level();
            Play.Finish();
            // The account has no token, so this call goes through Strava's authorization first.
            // The token it yields is stored in stravaToken1 and used for the upload.
            Do("call Interface MainMenuControl.uploadOnStravaWithoutAuthorization");
            Play.RunUntil(() => Info == "Activity successfully uploaded on Strava", 5f);
            StravaToken token = Store.StravaTokens.Single();
            Assert.Equal("write", Store.StravaAuthorizations.Single().Scope);
            Assert.Equal(token.AccessToken, PlayerPrefs.GetString("stravaToken1"));
            Assert.Equal(token.AccessToken, Store.StravaUploads.Single().AccessToken);
            NoScriptErrors();
        }

        [Fact]
        public void MailSkippedWithoutAnAddressAndStravaErrorsShown()
        {
            // Mail on without an address, Strava on with a token that Strava no longer knows.
            LoggedIn(sendMail: true, stravaToken: "revoked");
            Play.Level();
            Play.Finish();
            // The revoked token gives the Strava error. Meanwhile the mail step, with no address,
            // is marked as sent although no mail is sent.
            Play.RunUntil(() => Info == "Error with Strava upload", 5f);
            Assert.True(Play.InGame.temoinFinJeu.mailSend);
            Assert.Empty(Store.Mails);
            Assert.Empty(Store.StravaUploads);

            // Linked now, the same file twice: Strava's processing refuses the duplicate.
            Do("call Interface MainMenuControl.uploadOnStravaWithoutAuthorization");
            Play.RunUntil(() => Info == "Activity successfully uploaded on Strava", 5f);
            Do("call Interface MainMenuControl.uploadOnStravaWithoutAuthorization");
            Play.RunUntil(() => Info == "Error occured while uploading to Strava", 5f);
            // The second upload of the same file is refused by the Store's duplicate check.
            Assert.StartsWith("file.dat duplicate of activity", Store.StravaUploads.Last().Error);
            NoScriptErrors();
        }
    }
}
