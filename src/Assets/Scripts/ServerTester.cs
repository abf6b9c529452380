/*
 * Draws a five-column IMGUI test panel in which each button sends one Server.Request call, and
 * shows the data that comes back. Start initializes Server.System. When onServerInit is invoked,
 * it reads or creates a stored id and key, logs in if needed and requests shop items;
 * onLoginComplete then follows login with connect. While logged out, only the check and login
 * controls are drawn. Once Server.System.inst reports a login, the account, friend, stage, mail,
 * reward and purchase columns appear. The stage calls take their numbers from text fields, which
 * are parsed as integers on click, and the on-handlers store the play key, mails and rewards that
 * later OnGUI passes render.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ServerTester : MonoBehaviour {
    /// <summary>
    /// Empty until onServerInit loads or generates it, or the user types into the login field; it
    /// is sent unchanged as the login id.
    /// </summary>
    private string mUserId = string.Empty;
    /// <summary>
    /// Login key, filled in the same way as mUserId and sent beside it.
    /// </summary>
    private string mUserKey = string.Empty;
    // Stage
    private string mStage = "stage";
    /// <summary>
    /// Starts as placeholder text and is overwritten by onGameStartApproved. Complete Stage and
    /// Fail Stage send whatever string it holds, without parsing it.
    /// </summary>
    private string mPlayKey = "play key";
    /// <summary>
    /// Must hold an integer for Complete Stage to send anything: with the initial "score",
    /// int.TryParse fails and the click is ignored.
    /// </summary>
    private string mScore = "score";
    /// <summary>
    /// Parsed like mScore; it is needed by both Complete Stage and Fail Stage.
    /// </summary>
    private string mTime = "time";
    // Mail
    private List<Server.Mail> mMails = new List<Server.Mail>();
    // Reward
    private List<Server.Reward> mRewards = new List<Server.Reward>();
    // IAP
    private string mTransactionID = "1000000201621176";
    /// <summary>
    /// Sent unchanged as the payload argument of the three-argument purchaseCash overload, together
    /// with mTransactionID and Server.Store.Apple.
    /// </summary>
    private string mPayload = "MIITzAYJKoZIhvcNAQcCoIITvTCCE7kCAQExCzAJBgUrDgMCGgUAMIIDbQYJKoZIhvcNAQcBoIIDXgSCA1oxggNWMAoCAQgCAQEEAhYAMAoCARQCAQEEAgwAMAsCAQECAQEEAwIBADALAgEDAgEBBAMMATAwCwIBCwIBAQQDAgEAMAsCAQ4CAQEEAwIBajALAgEPAgEBBAMCAQAwCwIBEAIBAQQDAgEAMAsCARkCAQEEAwIBAzAMAgEKAgEBBAQWAjQrMA0CAQ0CAQEEBQIDAToQMA0CARMCAQEEBQwDMS4wMA4CAQkCAQEEBgIEUDI0NDAYAgEEAgECBBBh1wMPFfhy4zJqC/q97zBeMBsCAQACAQEEEwwRUHJvZHVjdGlvblNhbmRib3gwHAIBBQIBAQQUm+mEd71AtZlu75Ayjn53iUW6kJwwHgIBDAIBAQQWFhQyMDE2LTAzLTI1VDEzOjE1OjA0WjAeAgESAgEBBBYWFDIwMTMtMDgtMDFUMDc6MDA6MDBaMB8CAQICAQEEFwwVY29tLndoZWQuZGV2aWxkZWNpZGVzMEYCAQYCAQEEPgQdIa9FU4jUe+itNBh8KtSRZ91bxoPYylYdIRljJTTgIyR0AEXwREZqoGjLzf7gv3cAoXjS3AuWcz4BYgASMEYCAQcCAQEEPsqnFz5LRln6ty0bZ+KOR68OJM6xIJ3cUwsI6Rc4jgJvnP8m3+UNChvy4BrzVb3dcbXRdpTtyOIDZ7ggAm45MIIBXQIBEQIBAQSCAVMxggFPMAsCAgasAgEBBAIWADALAgIGrQIBAQQCDAAwCwICBrACAQEEAhYAMAsCAgayAgEBBAIMADALAgIGswIBAQQCDAAwCwICBrQCAQEEAgwAMAsCAga1AgEBBAIMADALAgIGtgIBAQQCDAAwDAICBqUCAQEEAwIBATAMAgIGqwIBAQQDAgEBMAwCAgauAgEBBAMCAQAwDAICBq8CAQEEAwIBADAMAgIGsQIBAQQDAgEAMBsCAganAgEBBBIMEDEwMDAwMDAyMDE2MjExNzYwGwICBqkCAQEEEgwQMTAwMDAwMDIwMTYyMTE3NjAfAgIGqAIBAQQWFhQyMDE2LTAzLTI1VDEzOjE1OjA0WjAfAgIGqgIBAQQWFhQyMDE2LTAzLTI1VDEzOjE1OjA0WjAjAgIGpgIBAQQaDBh3aGVkX2RldmlsZGVjaWRlc190aWVyXzGggg5lMIIFfDCCBGSgAwIBAgIIDutXh+eeCY0wDQYJKoZIhvcNAQEFBQAwgZYxCzAJBgNVBAYTAlVTMRMwEQYDVQQKDApBcHBsZSBJbmMuMSwwKgYDVQQLDCNBcHBsZSBXb3JsZHdpZGUgRGV2ZWxvcGVyIFJlbGF0aW9uczFEMEIGA1UEAww7QXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMgQ2VydGlmaWNhdGlvbiBBdXRob3JpdHkwHhcNMTUxMTEzMDIxNTA5WhcNMjMwMjA3MjE0ODQ3WjCBiTE3MDUGA1UEAwwuTWFjIEFwcCBTdG9yZSBhbmQgaVR1bmVzIFN0b3JlIFJlY2VpcHQgU2lnbmluZzEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxEzARBgNVBAoMCkFwcGxlIEluYy4xCzAJBgNVBAYTAlVTMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEApc+B/SWigVvWh+0j2jMcjuIjwKXEJss9xp/sSg1Vhv+kAteXyjlUbX1/slQYncQsUnGOZHuCzom6SdYI5bSIcc8/W0YuxsQduAOpWKIEPiF41du30I4SjYNMWypoN5PC8r0exNKhDEpYUqsS4+3dH5gVkDUtwswSyo1IgfdYeFRr6IwxNh9KBgxHVPM3kLiykol9X6SFSuHAnOC6pLuCl2P0K5PB/T5vysH1PKmPUhrAJQp2Dt7+mf7/wmv1W16sc1FJCFaJzEOQzI6BAtCgl7ZcsaFpaYeQEGgmJjm4HRBzsApdxXPQ33Y72C3ZiB7j7AfP4o7Q0/omVYHv4gNJIwIDAQABo4IB1zCCAdMwPwYIKwYBBQUHAQEEMzAxMC8GCCsGAQUFBzABhiNodHRwOi8vb2NzcC5hcHBsZS5jb20vb2NzcDAzLXd3ZHIwNDAdBgNVHQ4EFgQUkaSc/MR2t5+givRN9Y82Xe0rBIUwDAYDVR0TAQH/BAIwADAfBgNVHSMEGDAWgBSIJxcJqbYYYIvs67r2R1nFUlSjtzCCAR4GA1UdIASCARUwggERMIIBDQYKKoZIhvdjZAUGATCB/jCBwwYIKwYBBQUHAgIwgbYMgbNSZWxpYW5jZSBvbiB0aGlzIGNlcnRpZmljYXRlIGJ5IGFueSBwYXJ0eSBhc3N1bWVzIGFjY2VwdGFuY2Ugb2YgdGhlIHRoZW4gYXBwbGljYWJsZSBzdGFuZGFyZCB0ZXJtcyBhbmQgY29uZGl0aW9ucyBvZiB1c2UsIGNlcnRpZmljYXRlIHBvbGljeSBhbmQgY2VydGlmaWNhdGlvbiBwcmFjdGljZSBzdGF0ZW1lbnRzLjA2BggrBgEFBQcCARYqaHR0cDovL3d3dy5hcHBsZS5jb20vY2VydGlmaWNhdGVhdXRob3JpdHkvMA4GA1UdDwEB/wQEAwIHgDAQBgoqhkiG92NkBgsBBAIFADANBgkqhkiG9w0BAQUFAAOCAQEADaYb0y4941srB25ClmzT6IxDMIJf4FzRjb69D70a/CWS24yFw4BZ3+Pi1y4FFKwN27a4/vw1LnzLrRdrjn8f5He5sWeVtBNephmGdvhaIJXnY4wPc/zo7cYfrpn4ZUhcoOAoOsAQNy25oAQ5H3O5yAX98t5/GioqbisB/KAgXNnrfSemM/j1mOC+RNuxTGf8bgpPyeIGqNKX86eOa1GiWoR1ZdEWBGLjwV/1CKnPaNmSAMnBjLP4jQBkulhgwHyvj3XKablbKtYdaG6YQvVMpzcZm8w7HHoZQ/Ojbb9IYAYMNpIr7N4YtRHaLSPQjvygaZwXG56AezlHRTBhL8cTqDCCBCIwggMKoAMCAQICCAHevMQ5baAQMA0GCSqGSIb3DQEBBQUAMGIxCzAJBgNVBAYTAlVTMRMwEQYDVQQKEwpBcHBsZSBJbmMuMSYwJAYDVQQLEx1BcHBsZSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEWMBQGA1UEAxMNQXBwbGUgUm9vdCBDQTAeFw0xMzAyMDcyMTQ4NDdaFw0yMzAyMDcyMTQ4NDdaMIGWMQswCQYDVQQGEwJVUzETMBEGA1UECgwKQXBwbGUgSW5jLjEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxRDBCBgNVBAMMO0FwcGxlIFdvcmxkd2lkZSBEZXZlbG9wZXIgUmVsYXRpb25zIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAyjhUpstWqsgkOUjpjO7sX7h/JpG8NFN6znxjgGF3ZF6lByO2Of5QLRVWWHAtfsRuwUqFPi/w3oQaoVfJr3sY/2r6FRJJFQgZrKrbKjLtlmNoUhU9jIrsv2sYleADrAF9lwVnzg6FlTdq7Qm2rmfNUWSfxlzRvFduZzWAdjakh4FuOI/YKxVOeyXYWr9Og8GN0pPVGnG1YJydM05V+RJYDIa4Fg3B5XdFjVBIuist5JSF4ejEncZopbCj/Gd+cLoCWUt3QpE5ufXN4UzvwDtIjKblIV39amq7pxY1YNLmrfNGKcnow4vpecBqYWcVsvD95Wi8Yl9uz5nd7xtj/pJlqwIDAQABo4GmMIGjMB0GA1UdDgQWBBSIJxcJqbYYYIvs67r2R1nFUlSjtzAPBgNVHRMBAf8EBTADAQH/MB8GA1UdIwQYMBaAFCvQaUeUdgn+9GuNLkCm90dNfwheMC4GA1UdHwQnMCUwI6AhoB+GHWh0dHA6Ly9jcmwuYXBwbGUuY29tL3Jvb3QuY3JsMA4GA1UdDwEB/wQEAwIBhjAQBgoqhkiG92NkBgIBBAIFADANBgkqhkiG9w0BAQUFAAOCAQEAT8/vWb4s9bJsL4/uE4cy6AU1qG6LfclpDLnZF7x3LNRn4v2abTpZXN+DAb2yriphcrGvzcNFMI+jgw3OHUe08ZOKo3SbpMOYcoc7Pq9FC5JUuTK7kBhTawpOELbZHVBsIYAKiU5XjGtbPD2m/d73DSMdC0omhz+6kZJMpBkSGW1X9XpYh3toiuSGjErr4kkUqqXdVQCprrtLMK7hoLG8KYDmCXflvjSiAcp/3OIK5ju4u+y6YpXzBWNBgs0POx1MlaTbq/nJlelP5E3nJpmB6bz5tCnSAXpm4S6M9iGKxfh44YGuv9OQnamt86/9OBqWZzAcUaVc7HGKgrRsDwwVHzCCBLswggOjoAMCAQICAQIwDQYJKoZIhvcNAQEFBQAwYjELMAkGA1UEBhMCVVMxEzARBgNVBAoTCkFwcGxlIEluYy4xJjAkBgNVBAsTHUFwcGxlIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDEw1BcHBsZSBSb290IENBMB4XDTA2MDQyNTIxNDAzNloXDTM1MDIwOTIxNDAzNlowYjELMAkGA1UEBhMCVVMxEzARBgNVBAoTCkFwcGxlIEluYy4xJjAkBgNVBAsTHUFwcGxlIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRYwFAYDVQQDEw1BcHBsZSBSb290IENBMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA5JGpCR+R2x5HUOsF7V55hC3rNqJXTFXsixmJ3vlLbPUHqyIwAugYPvhQCdN/QaiY+dHKZpwkaxHQo7vkGyrDH5WeegykR4tb1BY3M8vED03OFGnRyRly9V0O1X9fm/IlA7pVj01dDfFkNSMVSxVZHbOU9/acns9QusFYUGePCLQg98usLCBvcLY/ATCMt0PPD5098ytJKBrI/s61uQ7ZXhzWyz21Oq30Dw4AkguxIRYudNU8DdtiFqujcZJHU1XBry9Bs/j743DN5qNMRX4fTGtQlkGJxHRiCxCDQYczioGxMFjsWgQyjGizjx3eZXP/Z15lvEnYdp8zFGWhd5TJLQIDAQABo4IBejCCAXYwDgYDVR0PAQH/BAQDAgEGMA8GA1UdEwEB/wQFMAMBAf8wHQYDVR0OBBYEFCvQaUeUdgn+9GuNLkCm90dNfwheMB8GA1UdIwQYMBaAFCvQaUeUdgn+9GuNLkCm90dNfwheMIIBEQYDVR0gBIIBCDCCAQQwggEABgkqhkiG92NkBQEwgfIwKgYIKwYBBQUHAgEWHmh0dHBzOi8vd3d3LmFwcGxlLmNvbS9hcHBsZWNhLzCBwwYIKwYBBQUHAgIwgbYagbNSZWxpYW5jZSBvbiB0aGlzIGNlcnRpZmljYXRlIGJ5IGFueSBwYXJ0eSBhc3N1bWVzIGFjY2VwdGFuY2Ugb2YgdGhlIHRoZW4gYXBwbGljYWJsZSBzdGFuZGFyZCB0ZXJtcyBhbmQgY29uZGl0aW9ucyBvZiB1c2UsIGNlcnRpZmljYXRlIHBvbGljeSBhbmQgY2VydGlmaWNhdGlvbiBwcmFjdGljZSBzdGF0ZW1lbnRzLjANBgkqhkiG9w0BAQUFAAOCAQEAXDaZTC14t+2Mm9zzd5vydtJ3ME/BH4WDhRuZPUc38qmbQI4s1LGQEti+9HOb7tJkD8t5TzTYoj75eP9ryAfsfTmDi1Mg0zjEsb+aTwpr/yv8WacFCXwXQFYRHnTTt4sjO0ej1W8k4uvRt3DfD0XhJ8rxbXjt57UXF6jcfiI1yiXV2Q/Wa9SiJCMR96Gsj3OBYMYbWwkvkrL4REjwYDieFfU9JmcgijNq9w2Cz97roy/5U2pbZMBjM3f3OgcsVuvaDyEO2rpzGU+12TZ/wYdV2aeZuTJC+9jVcZ5+oVK3G72TQiQSKscPHbZNnF5jyEuAF1CqitXa5PzQCQc3sHV1ITGCAcswggHHAgEBMIGjMIGWMQswCQYDVQQGEwJVUzETMBEGA1UECgwKQXBwbGUgSW5jLjEsMCoGA1UECwwjQXBwbGUgV29ybGR3aWRlIERldmVsb3BlciBSZWxhdGlvbnMxRDBCBgNVBAMMO0FwcGxlIFdvcmxkd2lkZSBEZXZlbG9wZXIgUmVsYXRpb25zIENlcnRpZmljYXRpb24gQXV0aG9yaXR5AggO61eH554JjTAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBABKHDSpkIeKP5SRvdgcqBXGfR9+vO8d/VhsU9qq/Qu3nYINOCsHKhw3r6MITEZFrhOMekwUqgl7SRdWM8ld9+FmigGJGgW1DZJVx5P/u+cpQ/2gUIsDdARoccTILb0NZjtu2Ep3Spux9uSpq0z/E91/dxonQwMHfg1/BBOqOWMTZZPbYFM6bSbGarfqtQdL12UDbhRfxSe7zM/WLrkldlGEI7utfr4YOu+Pfv1oOAI6Djchy8VpeXoUKE9cOvQsKhMwscIsW/LZ5wOIi8ZALjGYKrT2ffCkN15GUvUyOr62HuTvn3feWksAjYQRZIYmKTidxVlTCPPVjyQo8O2+Dkks=";

    /// <summary>
    /// Server.System must be initialized here, because OnGUI reads Server.System.inst on every
    /// pass, starting with the isLoginned check.
    /// </summary>
    void Start() {
        Server.System.init();
    }

	void Update() {
		
	}
	
	/// <summary>
	/// IMGUI calls this one or more times per frame, and button presses are reported on the pass
	/// that handles the click. Each column is 200 px wide, placed 10 px apart at x = 10, 220, 430,
	/// 640 and 850. Height Screen.height - 20 leaves a 10 px margin above and below.
	/// </summary>
	void OnGUI() {
		GUILayout.BeginArea( new Rect(10, 10, 200, Screen.height - 20) );
		GUILayout.BeginVertical();
        if( GUILayout.Button("Check Client", GUILayout.MinHeight(30)) ) {
            // The argument 1 is passed as is; its meaning is set by Server.Request.
            Server.Request.checkClient(1);
        }
        // While logged out, the id and key fields are editable, so a user can try credentials
        // other than the stored ones.
        if( !Server.System.inst.isLoginned() ) {
            mUserId = GUILayout.TextField( mUserId );
            mUserKey = GUILayout.TextField( mUserKey );
            if (GUILayout.Button("Login", GUILayout.MinHeight(30))) {
				Server.Request.login( mUserId, mUserKey );
			}
            // The vertical group and the area must be closed before the early return; otherwise
            // the Begin/End calls are unbalanced and IMGUI reports a layout error. Because of this
            // return, none of the columns to the right are drawn until login succeeds.
            GUILayout.EndVertical();
            GUILayout.EndArea();
            return;
        } else {
            if (GUILayout.Button("Logout", GUILayout.MinHeight(30))) {
				Server.Request.logout();
			}
            // These labels read currentUser on every pass, so they show the latest values held by
            // Server.System.inst without any local copy.
            GUILayout.Label( string.Format("money: {0}",Server.System.inst.currentUser.money));
            GUILayout.Label( string.Format("item_revive: {0}",Server.System.inst.currentUser.itemRevive));
            GUILayout.Label( string.Format("item_time: {0}",Server.System.inst.currentUser.itemTime));
            // Link is offered only while isRequiredConnect is true; Unlink below is always shown.
            if( Server.System.inst.isRequiredConnect() ) {
                if (GUILayout.Button("Link fb", GUILayout.MinHeight(30))) {
					Server.Request.link();
				}
            }
            if (GUILayout.Button("Unlink fb", GUILayout.MinHeight(30))) {
				Server.Request.unlink();
			}
            if( GUILayout.Button ("Progress Sync", GUILayout.MinHeight(30))) {
                Server.Request.syncProgress();
            }
            if( GUILayout.Button ("Sync Friend", GUILayout.MinHeight(30))) {
                Server.Request.syncFriend();
            }
            // One button per entry in Server.System.friends.list, labelled with the friend's name
            // and stage; clicking one requests a heart from that friend.
            foreach( Server.Friend f in Server.System.friends.list ) {
                if( GUILayout.Button (f.friendee.name + " - " + f.friendee.stage, GUILayout.MinHeight(30))) {
                    Server.Request.requestHeart( f );
                }
            }
        }
        // Sets the enabled state back to true before the next column, since GUI.enabled stays in
        // force until it is changed.
        GUI.enabled = true;
		GUILayout.EndVertical();
		GUILayout.EndArea();

        GUILayout.BeginArea( new Rect(220, 10, 200, Screen.height - 20) );
		GUILayout.BeginVertical();
		
		// Text fields return the edited string, so each value must be assigned back to its field
		// to keep the edit for the next pass.
		mStage = GUILayout.TextField( mStage, GUILayout.MinHeight( 30 ));
		mPlayKey = GUILayout.TextField( mPlayKey, GUILayout.MinHeight( 30 ));
		mScore = GUILayout.TextField( mScore, GUILayout.MinHeight( 30 ));
		mTime = GUILayout.TextField( mTime, GUILayout.MinHeight( 30 ));
		GUILayout.EndVertical();
		GUILayout.EndArea();
		
		GUILayout.BeginArea( new Rect(430, 10, 200, Screen.height - 20) );
		GUILayout.BeginVertical();
		
		// These are assigned only through the out arguments below. Because && short-circuits,
		// parsing runs only on a click, and a field that does not parse drops the request without
		// any message.
		int stage, score, time;
		if (GUILayout.Button ("Get Stage Info", GUILayout.MinHeight(30)) && int.TryParse( mStage, out stage )) {
			Server.Request.getStageInfo( stage );
		}
		
		// Example: with mStage "3", a click sends startStage(3); with mStage "stage", nothing is
		// sent.
		if (GUILayout.Button ("Start Stage", GUILayout.MinHeight(30)) && int.TryParse( mStage, out stage )) {
			Server.Request.startStage( stage );
		}
		
		// All three of stage, score and time must parse before completeStage is called.
		if (GUILayout.Button ("Complete Stage", GUILayout.MinHeight(30))
			&& int.TryParse( mStage, out stage ) && int.TryParse( mScore, out score ) && int.TryParse( mTime, out time )) {
			// A single fixed character owned by the current player is reported with every
			// completion; only its owner changes between calls.
			Server.Character[] chars = {
					new Server.Character() { owner = Server.System.inst.currentUser.player, type = "knight", level = 1,
						weapon = "w", armor = "a", skill = "s" }
			};
            Server.Request.completeStage( mPlayKey, stage, score, time, chars);
		}
		
		// Failing a stage needs stage and time but not a score.
		if (GUILayout.Button ("Fail Stage", GUILayout.MinHeight(30)) && int.TryParse( mStage, out stage ) && int.TryParse( mTime, out time )) {
			Server.Request.failStage( mPlayKey, stage, time );
		}
		
		if (GUILayout.Button ("Get Difficulty", GUILayout.MinHeight(30)) && int.TryParse( mStage, out stage )) {
			Server.Request.getDifficulty( stage );
		}
		
		if (GUILayout.Button ("Use Revive", GUILayout.MinHeight(30))) {
			// Each click requests one use of the item; the count is fixed at 1.
			Server.Request.useItem( Server.ItemType.Revive, 1 );
		}
		
		if (GUILayout.Button ("Use Time", GUILayout.MinHeight(30))) {
			Server.Request.useItem( Server.ItemType.Time, 1 );
		}
		
		if (GUILayout.Button ("Achieve Complete", GUILayout.MinHeight(30))) {
			// Both achievement buttons use the fixed id "test".
			Server.Request.completeAchieve( "test" );
		}
		
		if (GUILayout.Button ("Achieve Claim", GUILayout.MinHeight(30))) {
			Server.Request.claimAchieve( "test" );
		}
		
		if (GUILayout.Button ("Purchase cash", GUILayout.MinHeight(30))) {
            // Uses the stored transaction id and payload, unlike the per-item purchaseCash(dataId)
            // calls in the last column.
            Server.Request.purchaseCash( Server.Store.Apple, mTransactionID, mPayload );
		}
		
		GUILayout.EndVertical();
		GUILayout.EndArea();

        GUILayout.BeginArea( new Rect(640, 10, 200, Screen.height - 20) );
        GUILayout.BeginVertical();
        if( GUILayout.Button ("Check ad", GUILayout.MinHeight(30))) {
            Server.Request.checkAd();
        }
        if( GUILayout.Button ("Play ad", GUILayout.MinHeight(30))) {
            Server.Request.playAd();
        }
        if( GUILayout.Button ("Get Mail", GUILayout.MinHeight(30))) {
            Server.Request.getMail();
        }
        // Renders the list most recently stored by onMailGet, with one button per mail that claims
        // it.
        foreach(Server.Mail m in mMails) {
            string text = string.Empty;
            // Mail types other than the two handled here get an empty label but still produce a
            // clickable button.
            switch( m.type ) { 
            case Server.MailType.HeartRequest: text = "Req " + m.sender.name; break;
            case Server.MailType.HeartSend: text = "Snd " + m.sender.name; break;
            }
            // Already claimed mails are drawn disabled. The flag carries over to later controls,
            // which is why it is set back to true after the loop.
            GUI.enabled = Server.MailStatus.Claimed != m.status;
            if ( GUILayout.Button (text, GUILayout.MinHeight(25))) {
                Server.Request.claimMail( m );
            }
        }
        GUI.enabled = true;
        if( GUILayout.Button ("Get Reward", GUILayout.MinHeight(30))) {
            Server.Request.getReward();
        }
        // Reward buttons are labelled with the type and amount, for example "X 100", and are
        // disabled when the status equals Server.MailStatus.Claimed.
        foreach(Server.Reward r in mRewards) {
            string text = r.type + " " + r.money;
            GUI.enabled = Server.MailStatus.Claimed != r.status;
            if ( GUILayout.Button (text, GUILayout.MinHeight(25))) {
                Server.Request.claimReward( r );
            }
        }
        // Turns controls back on after the reward loop, so the buttons below stay clickable even
        // when the last reward was claimed.
        GUI.enabled = true;
        if( GUILayout.Button ("Get Achieves", GUILayout.MinHeight(30))) {
            Server.Request.getAchieves();
        }
        if( GUILayout.Button ("Get Notice", GUILayout.MinHeight(30))) {
            Server.Request.getNotices();
        }
        GUI.enabled = true;
        GUILayout.EndVertical();
        GUILayout.EndArea();

        GUILayout.BeginArea( new Rect(850, 10, 200, Screen.height - 20) );
        GUILayout.BeginVertical();
        // The function, shop and cash buttons are built from the item lists held by
        // Server.System.inst. Each button sends that item's dataId to the matching purchase call.
        foreach( Server.DataFuncItem item in Server.System.inst.funcItems ) {
            if( GUILayout.Button ("Func " + item.name, GUILayout.MinHeight(30))) {
                Server.Request.purchaseFunction( item.dataId );
            }
        }
        foreach( Server.DataShopItem item in Server.System.inst.shopItems ) {
            if( GUILayout.Button ("Shop " + item.name, GUILayout.MinHeight(30))) {
                Server.Request.purchaseItem( item.dataId );
            }
        }
        foreach( Server.DataCashItem item in Server.System.inst.cashItems ) {
            if( GUILayout.Button ("Cash " + item.displayTitle, GUILayout.MinHeight(30))) {
                Server.Request.purchaseCash( item.dataId );
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
	}
	
	/// <summary>
	/// Public handler with no caller in this class. PlayerPrefs.GetString returns "" for a missing
	/// key, so on first run a new GUID is created and stored for both id and key. Later runs reuse
	/// the same pair, so the same device keeps logging in as the same user.
	/// </summary>
	public void onServerInit() {
		mUserId = PlayerPrefs.GetString("user_id");
		if( string.IsNullOrEmpty(mUserId) ) {
			mUserId = Guid.NewGuid().ToString();
			PlayerPrefs.SetString("user_id", mUserId);
		}
		mUserKey = PlayerPrefs.GetString("user_key");
		if( string.IsNullOrEmpty(mUserKey) ) {
			mUserKey = Guid.NewGuid().ToString();
			PlayerPrefs.SetString("user_key", mUserKey);
		}
		
		// Login is skipped when a session already exists, but the shop request below is always
		// sent.
		if( !Server.System.inst.isLoginned() ) {
			Server.Request.login( mUserId, mUserKey );
		}
        
        Server.Request.requestShopItem();
	}
	
	/// <summary>
	/// Connect is issued only after login completes, chaining the two requests.
	/// </summary>
	public void onLoginComplete() {
		Server.Request.connect();
	}
	
	public void onStageInfo(Server.Response.StageInfo info) {
		foreach(Server.Score s in info.scores) {
		}
	}
	
	/// <summary>
	/// Stores the key as text for the later Complete and Fail Stage calls; a null key throws
	/// NullReferenceException.
	/// </summary>
	public void onGameStartApproved(object key) {
		mPlayKey = key.ToString();
	}

    /// <summary>
    /// Replaces the list reference outright, so the next OnGUI pass draws exactly the received
    /// mails.
    /// </summary>
    public void onMailGet(Server.Response.MailGet respMail) {
        mMails = respMail.mails;
    }

    /// <summary>
    /// Replaces the list reference in the same way for the reward column.
    /// </summary>
    public void onRewardGet(Server.Response.RewardGet respReward) {
        mRewards = respReward.rewards;
    }
}
