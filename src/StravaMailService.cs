/*
 * Sends a finished workout's FIT file to Strava and by email, then tells the menu so the end of
 * the game can go on or the game can quit. Strava access uses an OAuth code caught by a local
 * HttpListener and exchanged for a token, which is stored per selected player in PlayerPrefs.
 * Upload posts the file, keeps the returned upload id and sets uploadEnCours. FixedUpdate then
 * polls every 2 s and stops waiting after 30 s. Upload errors, poll results and the timeout all
 * lead to setStravaDoneIn2Sec, whose stravaDone flag FixedUpdate handles once. Mail goes out on a
 * background thread that sets mailDone.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using SimpleJSON;

public class StravaMailService : MonoBehaviour
{
	/// <summary>
	/// When set, connectToStrava and infoInternetNotReachable call its static Java methods instead
	/// of the in-game flow. OnDestroy disposes it along with the other Android handles.
	/// </summary>
	AndroidJavaClass jcReceveur;
	AndroidJavaObject receveur;
	AndroidJavaClass jcActivite;
	AndroidJavaClass jcMail;

	/// <summary>
	/// Upload id returned by the POST. While it is empty, FixedUpdate starts no poll.
	/// </summary>
	string uploadID = string.Empty;

	/// <summary>
	/// File name written in the multipart file header of Upload_new. The path that is read is built
	/// separately from persistentDataPath.
	/// </summary>
	const string NOMFICHIER ="Activity1.fit";
	public bool strava;
	public bool mail;

	/// <summary>
	/// Set by the mail thread after its attempt. FixedUpdate then reports it to the end-of-game
	/// indicator.
	/// </summary>
	public bool mailDone;
	/// <summary>
	/// Guards the stravaDone handling in FixedUpdate so it runs only once, until resetStrava clears
	/// it.
	/// </summary>
	public bool stravaDoneTraite;
	/// <summary>
	/// 0 while waiting. Becomes 1 two seconds after an upload outcome.
	/// </summary>
	public int stravaDone;

    public SettingsScript settingsScript;

    AndroidJavaObject playerActivityContext;

	/// <summary>
	/// Read by FixedUpdate when stravaDone is handled: if true, the game quits instead of only
	/// marking the upload as done.
	/// </summary>
	public bool wantToQuitAfterStrava;

	/// <summary>
	/// While true, FixedUpdate adds each fixed step to both timers. timeSinceLastPoll spaces polls
	/// about 2 s apart, and totalTimeSinceUpdate ends the wait after 30 s.
	/// </summary>
	bool uploadEnCours = false;
	float timeSinceLastPoll;
	float totalTimeSinceUpdate;
	const string clientId="YOUR_STRAVA_CLIENT_ID";
	const string clientSecret="YOUR_STRAVA_CLIENT_SECRET";
	const string authServer="https://www.strava.com/oauth/authorize";
	const string tokenServer="https://www.strava.com/oauth/token";

	/// <summary>
	/// Multipart part headers. {0} is the boundary, {1} the field name, {2} the file name and {3}
	/// the content type. The form-data variant puts its value {2} after the blank line.
	/// </summary>
	const string HeaderTemplate = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n";
	const string FormDataTemplate = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n";


    /// <summary>
    /// Clears all three completion flags so the next upload and mail can be reported and handled
    /// again.
    /// </summary>
    public void resetStrava()
    {
        stravaDone = 0;
        mailDone = false;
        stravaDoneTraite = false;
    }

    /// <summary>
    /// On verifie a chaque fois que l'on doit uploader un fichier si le token strava existe ou non pour le joueur sélectionné
    /// </summary>
    public void verifieSiTokenExiste()
    {
		// The token is checked only when the user is logged in and automatic upload is on.
		// Otherwise all three automatic-upload settings are switched off.
		if(Preferences.Instance.userLoggedIn && settingsScript.stravaAutoOn.isOn)
		{
			// Key is "stravaToken" plus the selected player index (default 0), so each player
			// needs their own authorization. An empty string means there is no token yet.
			if (PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer",0), string.Empty) == string.Empty)
			{
			    connectToStrava();
			}
		}
		else
		{
			settingsScript.stravaAuto = false;
			settingsScript.stravaAutoOff.isOn = true;
			settingsScript.stravaAutoOn.isOn = false;
		}
    }

    // Use this for initialization
    void Start ()
	{
		stravaDone = 0;
		mailDone = false;

		try
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, so only a stored 1 turns this on.
			strava = PlayerPrefs.GetInt("stravaAuto") == 1;
		}
		catch
		{
			strava = false;
		}

		try
		{
			mail = PlayerPrefs.GetInt("mailAuto") == 1;
		}
		catch
		{
			mail = false;
		}

		stravaDoneTraite = false;

		Debug.Log("Dans Android strava");

		wantToQuitAfterStrava = false;
	}

	/// <summary>
	/// Waits up to 500 s (8 min 20 s) for the redirect code, exchanges it at the token endpoint and
	/// saves the token for the selected player. It then updates whichever menu is present. In the
	/// main menu it also starts the finished-level upload right away.
	/// </summary>
	IEnumerator GetStravaCode()
	{
		// The listener waits for the browser redirect at most this long in all, so a browser closed
		// without answering does not hold the game for good.
		string code = GetCodeFromLocalHost(new TimeSpan(0, 0, 500));
		Debug.Log("Code : " + code);
		if(code != null)
		{
			WWWForm form = new WWWForm();
			form.AddField("client_id", clientId);
			form.AddField("client_secret", clientSecret);
			form.AddField("code", code);
			form.AddField("grant_type", "authorization_code");
			//Send Request and wait for the desired reply
			UnityWebRequest www = UnityWebRequest.Post(tokenServer, form);
			yield return www.Send();
			if (www.isNetworkError)
			{
				Debug.Log(www.error);
			}
			else
			{
				string textRes = www.downloadHandler.text;
				var N = JSON.Parse(textRes);
				string token = N["access_token"].Value;//token

				// Only a non-empty token is stored. Otherwise the coroutine ends with no message.
				if(token.Length > 0)
				{
					PlayerPrefs.SetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer",0), token);

                    // In the settings menu, both toggles are set to show automatic upload as on.
                    if (GameObject.Find("Interface").GetComponent<MenuControl>() != null)
                    {
                        GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Strava upload successfully configured", 6);
                        GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>().stravaAutoOn.isOn = true;
                        GameObject.Find("Interface").GetComponent<MenuControl>().settingsPanel.GetComponent<SettingsScript>().stravaAutoOff.isOn = false;

                    }

                    // In the main menu, a message is shown and the upload starts immediately with
                    // the new token.
                    if (GameObject.Find("Interface").GetComponent<MainMenuControl>() != null)
                    {
                        GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Strava upload successfully configured", 6);
                        stravaUpload();
                    }

                }
			}
		}
		else
		{
			// With no code the coroutine just yields the null and ends.
			yield return code;
		}
	}

	/// <summary>
	/// Opens the browser on the authorization page and waits on a local listener at port 8081 for
	/// the redirect that carries the code. Returns null if the redirect has no code or none comes
	/// before the timeout.
	/// </summary>
	private string GetCodeFromLocalHost(TimeSpan timeout)
	{
		string authCode;
		using (var httpListener = new HttpListener())
		{
			string url = string.Format("http://localhost:{0}/", "8081");
			httpListener.Prefixes.Add(url);
			httpListener.Start();

			string scope = "write";
			// A fresh random state for each call, checked against the redirect so that only this
			// request's answer is accepted.
			string state = GenererEtat();
			string redirectUri = "http://localhost:8081";
			string urlToCall = "https://www.strava.com/oauth/authorize?client_id=" + clientId + "&response_type=code&redirect_uri=" + redirectUri + "&scope=" + scope +  "&state=" + state + "&approval_prompt=force";

			//Open web browser with the proper authentication page
			Application.OpenURL(urlToCall);
			{
				// Each pass waits for one request with the time still left. For example, a stray
				// request after 120 of 500 s leaves 380 s for the next wait.
				while (true)
				{
					DateTime timeBeforeContext = System.DateTime.Now;
					System.Threading.Tasks.Task<HttpListenerContext> attente = httpListener.GetContextAsync();
					// A remaining time of zero or less ends the loop with no code, without waiting
					// again.
					if (timeout <= TimeSpan.Zero || !attente.Wait(timeout)) //blocks until the redirect to localhost:8081 redirects, or the timeout
					{
						authCode = null;
						break;
					}
					HttpListenerContext context = attente.Result;
					TimeSpan timeAfterContext = System.DateTime.Now.Subtract(timeBeforeContext);
					timeout = timeout.Subtract(timeAfterContext);

					// Only a request to the root path carrying this call's state is accepted. Any
					// other request gets a 404, and the loop waits again.
					if (context.Request.Url.AbsolutePath == @"/" && string.Equals(context.Request.QueryString.Get("state"), state, StringComparison.Ordinal))
					{
						authCode = context.Request.QueryString.Get("code");
						// A matching redirect without a code still ends the loop. It returns null
						// after showing an error through MenuControl.
						if (authCode == null)
						{
							GameObject.Find("Interface").GetComponent<MenuControl>().afficheInfo("Error while getting Strava authorization.", 10);
						}
						// The browser gets a plain text page telling the user to go back to the
						// game.
						var sw = new StreamWriter(context.Response.OutputStream);
						sw.WriteLine("You can now close your web browser and come back to Arcade Fitness");
						sw.Flush();
						context.Response.Close();
						break;
					}

					context.Response.StatusCode = (int) System.Net.HttpStatusCode.NotFound;
					context.Response.Close();
				}
			}
		}
		return authCode;
	}

	/// <summary>
	/// Takes 16 bytes from the cryptographic generator and writes them as 32 lowercase hex
	/// characters. BitConverter gives "AB-01-…", and removing the dashes and lowering the case
	/// gives "ab01…".
	/// </summary>
	private static string GenererEtat()
	{
		byte[] octets = new byte[16];
		using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
		{
			rng.GetBytes(octets);
		}
		return BitConverter.ToString(octets).Replace("-", string.Empty).ToLowerInvariant();
	}


    /// <summary>
    /// Uses the Java receiver when one is set. Otherwise it runs the browser and local-listener
    /// flow as a coroutine.
    /// </summary>
    public void connectToStrava()
	{
        Debug.Log("Dans connect to Strava...");
        if (jcReceveur != null)
        {
            jcReceveur.CallStatic("connectToStrava");
        }
        else
        {
            StartCoroutine(GetStravaCode());
        }
	}

    /// <summary>
    /// The FIT file is encoded first because Upload reads it from disk. Setting the quit flag makes
    /// the later stravaDone handling in FixedUpdate quit the game.
    /// </summary>
    public void stravaEnCoursUpload()
	{
		resetStrava();
		GetComponent<sauvegarderFIT>().EncodeMonitoringFile();

		wantToQuitAfterStrava = true;

		//on upload le fichier sur le compte Strava de l'utilisateur
		// The upload starts in non-finished-level mode, so it uses the generic name and
		// description.
		StartCoroutine(Upload(false));
	}


	/// <summary>
	/// Forwards to the Java receiver only. Without one, nothing happens.
	/// </summary>
	public void infoInternetNotReachable()
	{
		if(jcReceveur!=null)
		{
			jcReceveur.CallStatic("infoInternetNotReachable");
		}
	}

	/// <summary>
	/// Posts a multipart form with activity type, data type, name, description and the file bytes.
	/// It authorizes with the selected player's bearer token.
	/// </summary>
	IEnumerator Upload(bool niveauFini)
	{

        GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Uploading file to Strava...", 8);

		string filename = Application.persistentDataPath + "/Activity1.fit";
		WWWForm form = new WWWForm();

		// ridingMode selects "ride"; otherwise the activity is a run.
		if(!Preferences.Instance.ridingMode)
			form.AddField("activity_type", "run");
		else
			form.AddField("activity_type", "ride");
		form.AddField("data_type", "fit");

        Niveau niv = GameObject.Find("Parametres").GetComponent<Niveau>();
        string author = string.Empty;
        Debug.Log("1");

        // When the stride sensor flag is set, a text is appended to the activity name.
        if (GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve)
			author = " with MoonRun ";
        string activityComment;
        string activityName;

        if (niveauFini)
        {
            activityComment = niv.commentaireFinJeu();
            activityName = "Arcade Fitness " + Preferences.numNiveauToNom(niv.numero);
        }
        else
        {
            activityComment = "Arcade Fitness is a bike trainer,treadmill and MoonRun video game for Android and Windows.\nGet more info on https://www.fitness-games.example";
            activityName = "Arcade Fitness";
        }
            

		// Equivalent player level from the player's final time. Only a finished level uses it, so
		// a level of 3 gives a name ending in " FL3".
		int lev = Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);

        if (niveauFini)
        {
            form.AddField("name", activityName + author + " FL" + lev);
            form.AddField("description", activityComment);
        }
        else
        {
            form.AddField("name", activityName + author);
            form.AddField("description", activityComment);
        }

        form.AddBinaryData("file", File.ReadAllBytes(filename));

		string url = "https://www.strava.com/api/v3/uploads";
		UnityWebRequest www = UnityWebRequest.Post(url, form);
		www.SetRequestHeader("Authorization", "Bearer " + PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer",0), string.Empty));
		// Reset before sending, so no old id is polled. Because uploadEnCours becomes true here,
		// the 30 s limit also counts the POST's own transfer time.
		timeSinceLastPoll = 0;
		totalTimeSinceUpdate = 0;
		uploadID = string.Empty;
		uploadEnCours = true;
		yield return www.SendWebRequest();
        Debug.Log("1");

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
			GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Error with Strava upload", 3);
            uploadEnCours = false;
            // On a network error or a refused upload stravaDone is still set, so the end-of-game
            // flow goes on instead of waiting.
            StartCoroutine(setStravaDoneIn2Sec());
        }
		else
		{
            string textRes = www.downloadHandler.text;
            var N = JSON.Parse(textRes);
            // Success only keeps the id. The outcome comes from the polls FixedUpdate starts once
            // the id is non-empty.
            uploadID = N["id"].Value;
        }
	}

    /// <summary>
    /// Certificate check installed by Upload_new through ServicePointManager. Returns true when no
    /// policy error is reported.
    /// </summary>
    public bool MyRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        // If there are errors in the certificate chain, look at each error to determine the cause.
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            // A name mismatch or a missing certificate is refused (the chain status says nothing of
            // them). Any chain error other than unknown revocation status makes the chain be rebuilt
            // with online revocation checks over the whole chain, a one minute fetch timeout; one
            // failed rebuild rejects the certificate.
            isOk = sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors;
            // If every status entry is RevocationStatusUnknown, the result from the first test
            // stands, so such a chain error alone is accepted.
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    continue;
                }
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                // The chain is rebuilt for each status entry that is not an unknown revocation.
                // The loop stops at the first failed build.
                bool chainIsValid = chain.Build((X509Certificate2)certificate);
                if (!chainIsValid)
                {
                    isOk = false;
                    break;
                }
            }
        }
        return isOk;
    }

    /// <summary>
    /// Writes the multipart body by hand through HttpWebRequest and passes the token as an
    /// access_token form field. It waits synchronously for the answer. Success and failure both end
    /// in setStravaDoneIn2Sec.
    /// </summary>
    IEnumerator Upload_new(bool niveauFini)
    {

        GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Uploading file to Strava...", 8);

        string filename = Application.persistentDataPath + "/Activity1.fit";
        string url = "https://www.strava.com/api/v3/uploads";

        Debug.Log("strava :: 1");
        FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
        byte[] donnees = new byte[fileStream.Length];
        fileStream.Read(donnees, 0, donnees.Length);
        fileStream.Close();


        var postData = new Dictionary<string, string>();
        postData.Add("data_type", "fit");
        postData.Add("access_token", PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer", 0), string.Empty));

        Niveau niv = GameObject.Find("Parametres").GetComponent<Niveau>();
        string author = string.Empty;
        if (GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve)
            author = " with MoonRun ";
        string activityComment;
        string activityName;

        if (niveauFini)
        {
            activityComment = niv.commentaireFinJeu();
            activityName = "Arcade Fitness " + Preferences.numNiveauToNom(niv.numero);
        }
        else
        {
            activityComment = "Arcade Fitness is a bike trainer,treadmill and MoonRun video game for Android and Windows.\nGet more info on https://www.fitness-games.example";
            activityName = "Arcade Fitness";
        }


        int lev = Preferences.niveauJoueurEquivalent(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal);

        if (niveauFini)
        {
            postData.Add("name", activityName + author + " FL" + lev);
            postData.Add("description", activityComment);
        }
        else
        {
            postData.Add("name", activityName + author);
            postData.Add("description", activityComment);
        }

        FileInfo fileData = new FileInfo(filename);
        // ServicePointManager holds one process-wide callback, so this applies to later
        // connections too, until envoyerMail replaces it.
        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "POST";
        request.KeepAlive = true;
        request.Credentials = System.Net.CredentialCache.DefaultCredentials;

        // Boundary is dashes followed by the current tick count in hex, e.g. ticks 0x8d9… give
        // "-----…8d9…".
        string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
        request.ContentType = "multipart/form-data; boundary=" + boundary;
        Stream memStream = request.GetRequestStream();
        // Each text field becomes its own part. The file part follows, then CRLF and the closing
        // boundary ending in "--".
        foreach (string key in postData.Keys)
        {
            string formitem = string.Format(FormDataTemplate, boundary, key, postData[key]);
            byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
            memStream.Write(formitembytes, 0, formitembytes.Length);
        }

        string header = string.Format(HeaderTemplate, boundary, "file", NOMFICHIER, "application/octet-stream");
        byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
        memStream.Write(headerbytes, 0, headerbytes.Length);

        using (var fileStream2 = new FileStream(filename, FileMode.Open, FileAccess.Read))
        {
            var buffer = new byte[1024];
            int bytesRead = 0;
            Debug.Log("strava :: ");

            // Copies the file in 1024-byte chunks straight into the request stream.
            while ((bytesRead = fileStream2.Read(buffer, 0, buffer.Length)) != 0)
            {

                Debug.Log("strava :: " +bytesRead);
                memStream.Write(buffer, 0, bytesRead);
            }
            Debug.Log("strava :: out of while");
            fileStream2.Close();
        }


        byte[] newlineBytes = System.Text.Encoding.UTF8.GetBytes("\r\n");
        memStream.Write(newlineBytes, 0, newlineBytes.Length);
        Debug.Log("strava :: before write boundary");
        byte[] endBytes = System.Text.Encoding.UTF8.GetBytes("--" + boundary + "--");
        memStream.Write(endBytes, 0, endBytes.Length);
        Debug.Log("strava :: before close");
        memStream.Close();

        Debug.Log("strava :: before get rsponse");
        // GetResponse blocks until the server answers. The yield only hands the response object to
        // the coroutine runner.
        WebResponse response = request.GetResponse();
        yield return response;
        Debug.Log("strava :: after get rsponse");

        using (Stream stream = response.GetResponseStream())
        using (StreamReader sr = new StreamReader(stream))
        {
            string strResponse = sr.ReadToEnd();
            Debug.Log("Reponse strava : " + strResponse);
            JSONNode N = JSON.Parse(strResponse);

            // A response with an id counts as sent. uploadEnCours is never set in this path, so no
            // polling follows.
            if (N["id"] != null)
            {
                uploadID = N["id"].Value;
                GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Strava upload sent", 2);
                StartCoroutine(setStravaDoneIn2Sec());
            }
            else
            {
                GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Error with Strava upload", 3);
                uploadEnCours = false;
                StartCoroutine(setStravaDoneIn2Sec());
            }


        }



    }

	public void stravaUpload()
	{
		StartCoroutine(Upload(true));
	}

	/// <summary>
	/// Replaces any attachments with the single file. If it cannot be opened, the error is logged
	/// and the mail goes without an attachment.
	/// </summary>
	void AddAttachments(MailMessage _email, string attachmentsPath)
	{
		_email.Attachments.Clear();
		try {
			System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(attachmentsPath);
			_email.Attachments.Add(attachment);
		} catch (Exception e) {
			UnityEngine.Debug.Log("Exception Error: " + e);
		}
	}

    /// <summary>
    /// Runs envoyerMail on a background thread so the SMTP exchange does not block frames. The
    /// address and folder are copied into fields first for that thread.
    /// </summary>
    public void sendEmail()
    {
        // PlayerPrefs and Application can only be read on the main thread.
        adresseMail = PlayerPrefs.GetString("mailAdress");
        dossierFichier = Application.persistentDataPath;
        Thread envoiMail = new Thread(envoyerMail);
        envoiMail.IsBackground = true;
        envoiMail.Start();
    }

	string adresseMail;
	string dossierFichier;

	/// <summary>
	/// Builds a message with today's date in the subject, attaches the FIT file and sends it over
	/// SMTP with TLS on port 587. An empty stored address skips both the recipient and the send.
	/// mailDone is set after the attempt, whether it succeeded or failed inside the try.
	/// </summary>
	void envoyerMail()
	{
		Debug.Log("Debut envoie mail");

		MailMessage mail = new MailMessage();

		string receiver = adresseMail;

		mail.From = new MailAddress("workouts@fitness-games.example");
		if (!receiver.Equals(string.Empty))
			mail.To.Add(receiver);
		mail.Subject = "Your Arcade Fitness Workout " + DateTime.Now.ToString("dd/MM/yyyy");
		mail.Body = "Here is your today's workout, thanks for using Arcade Fitness !";
		AddAttachments (mail, dossierFichier + "/Activity1.fit");

		SmtpClient smtpServer = new SmtpClient();

		smtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
		smtpServer.Host = "auth.smtp.1and1.fr";
		smtpServer.Port = 587;
		smtpServer.Credentials = new System.Net.NetworkCredential("workouts@fitness-games.example", "YOUR_SMTP_PASSWORD");
		smtpServer.EnableSsl = true;
		// Replaces the process-wide certificate callback with one that accepts only certificates
		// without any policy error.
		ServicePointManager.ServerCertificateValidationCallback =
			delegate(object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{ return sslPolicyErrors == SslPolicyErrors.None; };


		try
		{
			if (!receiver.Equals(string.Empty))
				smtpServer.Send(mail);
			Debug.Log("success");
		}
		catch (Exception e)
		{
			// Mail server unreachable or refusing: logged, and the end of the game goes on.
			Debug.Log("Mail not sent: " + e.Message);
		}
		mailDone = true;

	}

	/// <summary>
	/// Sets stravaDone 2 s after an upload outcome. FixedUpdate handles it on a later fixed step.
	/// </summary>
	IEnumerator setStravaDoneIn2Sec()
	{
		yield return new WaitForSeconds(2);
		stravaDone = 1;
	}

	/// <summary>
	/// Fetches the upload's status. An activity_id means the activity exists, and an error field
	/// means processing failed; either one ends the wait. A reply with neither, or a network error,
	/// leaves uploadEnCours on, so FixedUpdate polls again.
	/// </summary>
	IEnumerator pollStravaUploadResult()
	{
		string url = "https://www.strava.com/api/v3/uploads/" + uploadID;
		UnityWebRequest www = UnityWebRequest.Get(url);
		www.SetRequestHeader("Authorization", "Bearer " + PlayerPrefs.GetString("stravaToken" + PlayerPrefs.GetInt("selectedPlayer",0), string.Empty));
		yield return www.SendWebRequest();
		if (www.isNetworkError)
		{
            Debug.Log("Strava poll : " + www.error);
        }
		else
		{
            Debug.Log("Strava poll : " + www.downloadHandler.text);
            string textRes = www.downloadHandler.text;
            var N = JSON.Parse(textRes);
            string activity_id = N["activity_id"];
            string error = N["error"];

            if (activity_id != null && activity_id.Length > 0)
            {
				GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Activity successfully uploaded on Strava", 3);
                uploadEnCours = false;
                StartCoroutine(setStravaDoneIn2Sec());
            }
            if (error != null && error.Length > 0)
            {
                uploadEnCours = false;
				GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Error occured while uploading to Strava", 3);
                StartCoroutine(setStravaDoneIn2Sec());
            }
        }
	}

	void FixedUpdate ()
	{
        // Once set, mailDone is reported to the end-of-game indicator on every fixed step.
        if (mailDone)
        {
            GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.mailSend = true;
        }

		if(uploadEnCours)
		{
			timeSinceLastPoll += Time.fixedDeltaTime;
			totalTimeSinceUpdate += Time.fixedDeltaTime;
			// The poll timer is not reset while the id is empty, so the first poll comes on the
			// step after the id arrives.
			if(timeSinceLastPoll > 2)
			{
                if (uploadID != string.Empty)
                {
                    timeSinceLastPoll = 0;
                    StartCoroutine(pollStravaUploadResult());
                }
			}
			// After 30 s the wait ends with a timeout message, whatever the polls have shown. A
			// poll still in flight may call setStravaDoneIn2Sec again, which only sets stravaDone
			// to 1 once more.
			if(totalTimeSinceUpdate > 30)
			{
				uploadEnCours = false;
				GameObject.Find("Interface").GetComponent<MainMenuControl>().afficherInGameInfo("Strava upload 30s timeout, unable to check if your activity is online...", 3);
                StartCoroutine(setStravaDoneIn2Sec());

            }
		}

		// Handled once per upload. Either the game quits, when stravaEnCoursUpload asked for it,
		// or the upload is marked done on the end-of-game indicator.
		if(stravaDone == 1 && !stravaDoneTraite)
		{
			stravaDoneTraite = true;

			if(wantToQuitAfterStrava)//on quitte apres avoir envoye le fichier sur Strava si demande
				GameObject.Find("Interface").GetComponent<MainMenuControl>().quitterPourDeVrai();
            else
                GameObject.Find("Interface").GetComponent<MainMenuControl>().temoinFinJeu.stravaUpload = true;

        }
	}


	public void OnDestroy()
	{
		// Each Java handle is disposed only if it was created; null ones are skipped.
		if (playerActivityContext != null) playerActivityContext.Dispose();
		if (receveur != null) receveur.Dispose();
		if (jcReceveur != null) jcReceveur.Dispose();
		if (jcActivite != null) jcActivite.Dispose();
		if (jcMail != null) jcMail.Dispose();
	}
}
