/*
 * Wraps the game's client-to-server calls as static methods that report results by broadcasting
 * events through System.inst instead of returning values. Most methods check for a logged-in user,
 * build a parameter dictionary, then call a named Parse cloud function or run a ParseQuery. A
 * continuation then broadcasts an error event when the task faulted or was canceled, or when the
 * reply's "ret" field is not "ok", and otherwise a success event with any payload. Many successful
 * calls start a fetch of the current user so its fields follow what the server changed. Facebook
 * linking chains link, authCallback, linkCallback, the linkFacebook cloud call and two fetches.
 */
using UnityEngine;
using Parse;
using Facebook.Unity;
using System.Threading.Tasks;

namespace Server {

    /// <summary>
    /// Every method is static and the constructor is empty, so instances hold no state; the state
    /// these methods share lives in System.inst.
    /// </summary>
    public sealed class Request {
        public Request() { }

        /// <summary>
        /// Passes the client version straight to Process.check, with no login check or network call
        /// here.
        /// </summary>
        public static void checkClient(int clientVersion) {
            Process.check(clientVersion);
        }

        /// <summary>
        /// Broadcasts onLoginBegin before any network work. If a user is already logged in under
        /// the same name, it skips the server and hands that user to Process.login. The name check
        /// uses string.Compare, which is case-sensitive here, so "Abc" and "abc" count as different
        /// users.
        /// </summary>
        public static void login(string uuid, string key) {
            System.inst.broadcast(Event.onLoginBegin);
            if(System.inst.isLoginned() && string.Compare(System.inst.currentUser.Username, uuid) == 0) {
                Process.login(System.inst.currentUser);
                return;
            }

            // Logs in with uuid as the username and key as the password. Afterward, whether
            // System.inst has a current user picks the path: with none, a new User is signed up
            // under the same uuid and key; with one, Process.login runs directly.
            ParseUser.LogInAsync(uuid, key).ContinueWith(t => {
                if(!t.IsCompleted) {
                    System.inst.broadcast(Event.onLoginFailed);
                    return;
                }
                if(System.inst.currentUser == null) {
                    User user = new User() {
                        Username = uuid,
                        Password = key,
                    };
                    // Sign-up counts as failed if the task did not complete or if there is still
                    // no current user afterward. Both cases broadcast onLoginFailed with no
                    // payload.
                    user.SignUpAsync().ContinueWith(t2 => {
                        if(!t2.IsCompleted || System.inst.currentUser == null) {
                            System.inst.broadcast(Event.onLoginFailed);
                            return;
                        }
                        Process.login(System.inst.currentUser);
                    });
                } else {
                    Process.login(System.inst.currentUser);
                }
            });
        }

        /// <summary>
        /// Entry point for linking Facebook, and also re-entered from authCallback once Facebook
        /// login ends. Without a current Parse user it broadcasts errorLoginRequired. If Facebook
        /// is not logged in, it opens the Facebook login and returns, and authCallback continues
        /// from there. Otherwise it asks the Graph API for the profile name and continues in
        /// linkCallback.
        /// </summary>
        public static void link() {
            User user = System.inst.currentUser;
            if(user == null) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            if(!FB.IsLoggedIn) {
                // Requests the public_profile, email and user_friends read permissions. This call
                // returns at once, and the outcome arrives in authCallback.
                var perms = new global::System.Collections.Generic.List<string>() { "public_profile", "email", "user_friends" };
                FB.LogInWithReadPermissions(perms, authCallback);
                return;
            }

            // Only the name field is requested, and linkCallback rejects any reply that lacks it.
            FB.API("me?fields=name", HttpMethod.GET, linkCallback);
        }

        /// <summary>
        /// Runs after the Facebook login dialog. If Facebook is still logged out, it broadcasts
        /// errorLinkFacebook with the SDK's error text, or "Unknown" when there is none. On success
        /// it calls link again, which now takes the FB.API branch, so the login prompt is not shown
        /// twice.
        /// </summary>
        static void authCallback(ILoginResult result) {
            if(!FB.IsLoggedIn) {
                System.inst.broadcast(Event.errorLinkFacebook, new object[] { result.Error == null ? "Unknown" : result.Error });
                return;
            }

            link();
        }

        /// <summary>
        /// Sends the Facebook user id, the name from the Graph reply and the access token string to
        /// the linkFacebook cloud function. The id and token come from
        /// AccessToken.CurrentAccessToken when the callback runs, not from the Graph result.
        /// </summary>
        static void linkCallback(IGraphResult result) {
            var accessToken = AccessToken.CurrentAccessToken;
            if(result.ResultDictionary == null || !result.ResultDictionary.ContainsKey("name")) {
                System.inst.broadcast(Event.errorLinkFacebook, new object[] { result.Error == null ? "Unknown" : result.Error });
                return;
            }
            string name = result.ResultDictionary["name"].ToString();
            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "facebookId", accessToken.UserId },
                { "name", name },
                { "accessToken", accessToken.TokenString }
            };

            // A faulted or canceled cloud call reports "Unknown". Any "ret" value other than "ok"
            // is passed on as the errorLinkFacebook payload.
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("linkFacebook", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorLinkFacebook, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                // The "ret" string decides success, and only an exact "ok" counts because the
                // comparison is case-sensitive. Every cloud-call method below uses this same
                // check.
                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    var user = System.inst.currentUser;
                    // Fetches the user, then its player, and only after both does it broadcast
                    // onUserUpdate and then onLinkFacebook. Because the player fetch is chained
                    // with OnlyOnRanToCompletion, a failed user fetch cancels the middle
                    // continuation. Unwrap then yields a canceled task, the last check reports
                    // errorLinkFacebook, and the player is never fetched.
                    user.FetchAsync()
                        .ContinueWith(t2 => user.player.FetchAsync(), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap()
                        .ContinueWith(t2 => {
                            if(t2.IsFaulted || t2.IsCanceled) {
                                System.inst.broadcast(Event.errorLinkFacebook, new object[] { "Unknown" });
                                return;
                            }
                            System.inst.broadcast(Event.onUserUpdate);
                            System.inst.broadcast(Event.onLinkFacebook);
                        });
                } else {
                    System.inst.broadcast(Event.errorLinkFacebook, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Calls unlinkFacebook with an empty parameter dictionary, after checking for a current
        /// user. A faulted or canceled call broadcasts errorUnlinkFacebook, and the reply's "ret"
        /// value is never read.
        /// </summary>
        public static void unlink() {
            User user = System.inst.currentUser;
            if(user == null) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
            };
            
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("unlinkFacebook", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorUnlinkFacebook, new object[] { "Unknown" });
                    return;
                }

                // Fetches the user and then its player. Once the player fetch finishes, it
                // broadcasts onUserUpdate and onUnlinkFacebook. Neither t2 nor t3 is checked, so
                // both events go out whatever the fetches' outcome.
                user.FetchAsync().ContinueWith(t2 => {
                    user.player.FetchAsync().ContinueWith(t3 => {
                        System.inst.broadcast(Event.onUserUpdate);
                        System.inst.broadcast(Event.onUnlinkFacebook);
                    });
                });
            });
        }

        /// <summary>
        /// Calls the connect cloud function. On "ok" it stores the reply's "log_key" on
        /// currentUser.connectKey before broadcasting onUserConnect, so the key is already set when
        /// listeners get the event.
        /// </summary>
        public static void connect() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
            };
            
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("connect", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorUserConnect, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    // Convert.ToString turns a null "log_key" value into an empty string instead
                    // of throwing.
                    System.inst.currentUser.connectKey = global::System.Convert.ToString(ret["log_key"]);
                    System.inst.broadcast(Event.onUserConnect);
                } else {
                    System.inst.broadcast(Event.errorUserConnect, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Logs out of Facebook first, then Parse, and broadcasts onLogoutComplete at once without
        /// waiting for any server reply.
        /// </summary>
        public static void logout() {
            FB.LogOut();
            ParseUser.LogOut();
            System.inst.broadcast(Event.onLogoutComplete);
        }

        public static void update() {
        }

        /// <summary>
        /// Starts two separate queries for the current player's rows: Score matched on "player" and
        /// Character matched on "owner". Replies can arrive in either order, and each one
        /// broadcasts its own event. A listener may therefore get onScoreSync and onCharacterSync,
        /// one of them plus errorProgressSync, or errorProgressSync twice.
        /// </summary>
        public static void syncProgress() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var player = System.inst.currentUser.player;
            // The player object is used as the query value, so rows match on that object's
            // identity.
            var scoreQuery = new ParseQuery<Score>().WhereEqualTo("player", player);
            scoreQuery.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorProgressSync, new object[] { "Unknown" });
                    return;
                }
                    
                // Wraps the found Score objects in Response.SyncScore for listeners.
                System.inst.broadcast(Event.onScoreSync, new object[] { new Response.SyncScore(t.Result) });
            });
            var characterQuery = new ParseQuery<Character>().WhereEqualTo("owner", player);
            characterQuery.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorProgressSync, new object[] { "Unknown" });
                    return;
                }
                    
                System.inst.broadcast(Event.onCharacterSync, new object[] { new Response.SyncCharacter(t.Result) });
            });
        }

        /// <summary>
        /// Hands off to System.friends.sync, with no login check here.
        /// </summary>
        public static void syncFriend() {
            System.friends.sync();
        }
        
        /// <summary>
        /// Delegates to Process.getStageInfo, with no login check.
        /// </summary>
        public static void getStageInfo(int stage) {
            Process.getStageInfo(stage);
        }

        /// <summary>
        /// Asks the startStage cloud function to approve a play of the given stage. On "ok" the
        /// reply's "play_id" goes out with onGameStartApproved. completeStage and failStage send
        /// their key argument back under the same "play_id" name.
        /// </summary>
        public static void startStage(int stage) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "stage", stage }
            };
            
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("startStage", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorGameStart, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.broadcast(Event.onGameStartApproved, new object[] { ret["play_id"] });
                } else {
                    System.inst.broadcast(Event.errorGameStart, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Flattens each Character into a dictionary of id, type, level, weapon, armor and skill.
        /// It sends that list with the play id, stage, score and time to completeStage.
        /// </summary>
        public static void completeStage(string key, int stage, int score, int time, global::System.Collections.Generic.IEnumerable<Character> characters) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var chars = new global::System.Collections.Generic.List<global::System.Collections.Generic.IDictionary<string, object>>();
            // An empty characters sequence sends an empty list. The sequence is walked once, so a
            // lazily built one is enumerated only here.
            foreach(var ch in characters) {
                chars.Add(new global::System.Collections.Generic.Dictionary<string, object>() {
                        { "id", ch.ObjectId },
                        { "type", ch.type },
                        { "level", ch.level },
                        { "weapon", ch.weapon },
                        { "armor", ch.armor },
                        { "skill", ch.skill },
                    });
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "play_id", key },
                { "stage", stage },
                { "score", score },
                { "time", time },
                { "characters", chars }
            };
            // onStageComplete is broadcast whenever the call neither faults nor is canceled.
            // Unlike failStage, this method never reads the reply's "ret".
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("completeStage", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorStageComplete, new object[] { "Unknown" });
                    return;
                }
                
                System.inst.broadcast(Event.onStageComplete);
            });
        }

        /// <summary>
        /// Reports the stage, the time and the play id from startStage to failStage. A reply other
        /// than "ok" is passed on as the errorStageFail payload.
        /// </summary>
        public static void failStage(string key, int stage, int time) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "play_id", key },
                { "stage", stage },
                { "time", time },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("failStage", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorStageFail, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.broadcast(Event.onStageFail);
                } else {
                    System.inst.broadcast(Event.errorStageFail, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Queries Mail rows owned by the current player whose status is MailStatus.Unclaimed, cast
        /// to int for the query. Include("sender") returns each sender object filled in by the same
        /// query. Errors here carry Error enum values, while the cloud-call methods send the string
        /// "Unknown" or the server's "ret" value.
        /// </summary>
        public static void getMail() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorMailGet, new object[] { Error.LoginRequired });
                return;
            }

            var user = System.inst.currentUser;
            ParseQuery<Mail> query = new ParseQuery<Mail>()
                .WhereEqualTo("owner", user.player)
                .WhereEqualTo("status", (int)MailStatus.Unclaimed)
                .Include("sender");

            query.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorMailGet, new object[] { Error.Unknown });
                    return;
                }

                var response = new Response.MailGet(t.Result);

                System.inst.broadcast(Event.onMailGet, new object[] { response });
            });
        }

        /// <summary>
        /// Same query shape as getMail, over Reward rows, still filtered by MailStatus.Unclaimed,
        /// and wrapped in Response.RewardGet.
        /// </summary>
        public static void getReward() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorRewardGet, new object[] { Error.LoginRequired });
                return;
            }

            var user = System.inst.currentUser;
            ParseQuery<Reward> query = new ParseQuery<Reward>()
                .WhereEqualTo("owner", user.player)
                .WhereEqualTo("status", (int)MailStatus.Unclaimed)
                .Include("sender");

            query.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorRewardGet, new object[] { Error.Unknown });
                    return;
                }

                var response = new Response.RewardGet(t.Result);

                System.inst.broadcast(Event.onRewardGet, new object[] { response });
            });
        }

        public static void setOpenMailBox() {
        }

        /// <summary>
        /// Claims one mail through the claimMail cloud function. Every success or error event
        /// carries mail.ObjectId first, so listeners can tell which mail it refers to.
        /// </summary>
        public static void claimMail(Mail mail) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorMailClaim, new object[] { mail.ObjectId, Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "mailId", mail.ObjectId },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("claimMail", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorMailClaim, new object[] { mail.ObjectId, "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    // A positive "heart" count in the reply is broadcast as a "heart" function
                    // before the claim event. For example, heart 3 becomes
                    // Response.Function("heart", 3), while 0 skips it.
                    var heart = global::System.Convert.ToInt32(ret["heart"]);
                    if(heart > 0) {
                        System.inst.broadcast(Event.onExecuteFunction, new Response.Function("heart", heart));
                    }

                    // The Mail object the caller passed in is updated with the server's claim time
                    // and Claimed status, so the caller's copy changes without another query.
                    mail.timeClaimed = global::System.Convert.ToDateTime(ret["time"]);
                    mail.status = MailStatus.Claimed;
                    // The user fetch starts but is not awaited, so onMailClaim can reach listeners
                    // before the refreshed user arrives. The same unawaited refresh appears in
                    // claimReward, claimAchieve, the store purchaseCash, purchaseItem,
                    // purchaseFunction, useItem and playAd.
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onMailClaim, new object[] { mail.ObjectId });
                } else {
                    System.inst.broadcast(Event.errorMailClaim, new object[] { mail.ObjectId, ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Mirrors claimMail for a Reward through claimReward, without the heart step. On "ok" the
        /// passed Reward gets the server's claim time and Claimed status, and every event carries
        /// reward.ObjectId.
        /// </summary>
        public static void claimReward(Reward reward) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorRewardClaim, new object[] { reward.ObjectId, Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "rewardId", reward.ObjectId },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("claimReward", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorRewardClaim, new object[] { reward.ObjectId, "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    reward.timeClaimed = global::System.Convert.ToDateTime(ret["time"]);
                    reward.status = MailStatus.Claimed;
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onRewardClaim, new object[] { reward.ObjectId });
                } else {
                    System.inst.broadcast(Event.errorRewardClaim, new object[] { reward.ObjectId, ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Fetches every Achieve row whose "player" is the current player, with no status filter,
        /// and wraps the list in Response.AchieveGet.
        /// </summary>
        public static void getAchieves() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorAchieveGet, new object[] { Error.LoginRequired });
                return;
            }

            var user = System.inst.currentUser;
            ParseQuery<Achieve> query = new ParseQuery<Achieve>().WhereEqualTo("player", user.player);

            query.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorAchieveGet, new object[] { Error.Unknown });
                    return;
                }

                var response = new Response.AchieveGet(t.Result);

                System.inst.broadcast(Event.onAchieveGet, new object[] { response });
            });
        }

        /// <summary>
        /// Reports an achievement as completed through completeAchieve. Success and error events
        /// both carry achieveId first, followed by any reason.
        /// </summary>
        public static void completeAchieve(string achieveId) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorAchieveComplete, new object[] { achieveId, Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "achieveId", achieveId },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("completeAchieve", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorAchieveComplete, new object[] { achieveId, "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.broadcast(Event.onAchieveComplete, new object[] { achieveId });
                } else {
                    System.inst.broadcast(Event.errorAchieveComplete, new object[] { achieveId, ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Claims an achievement through claimAchieve. On "ok" it refreshes the user and
        /// onAchieveClaim carries achieveId. Error events carry only the reason, not the id.
        /// </summary>
        public static void claimAchieve(string achieveId) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorAchieveClaim, new object[] { Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "achieveId", achieveId },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("claimAchieve", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorAchieveClaim, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onAchieveClaim, new object[] { achieveId });
                } else {
                    System.inst.broadcast(Event.errorAchieveClaim, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Sends a store purchase to the server: Store.Google selects purchaseGoogle, and any other
        /// store value selects purchaseApple. The transaction id and payload are sent unchanged,
        /// and onPurchaseCash returns the transaction id on "ok".
        /// </summary>
        public static void purchaseCash(Store store, string transactionId, string payload) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            string func = "purchaseApple";
            if(store == Store.Google)
                func = "purchaseGoogle";

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "transactionID", transactionId },
                { "payload", payload }
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>(func, parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorPurchaseCash, new object[] { "Unknown" });
                    return;
                }
                
                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onPurchaseCash, new object[] { transactionId });
                } else {
                    System.inst.broadcast(Event.errorPurchaseCash, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Calls no cloud function; the client updates the balance itself. It finds the
        /// DataCashItem whose "dataId" equals cashId, adds its count to the user's "money" field
        /// and saves the user. A failed lookup reports Error.ItemInvalid, a failed save reports
        /// Error.Unknown, and a finished save broadcasts onPurchase.
        /// </summary>
        public static void purchaseCash(string cashId) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var user = System.inst.currentUser;

            var query = new ParseQuery<DataCashItem>().WhereEqualTo("dataId", cashId);
            query.FirstAsync().ContinueWith(t => {
                if(!t.IsCompleted) {
                    System.inst.broadcast(Event.errorPurchase, new object[] { Error.ItemInvalid });
                    return;
                }

                var item = t.Result;

                // Increment queues an add on the "money" field rather than writing a fixed value.
                // For example, with count 100 and a stored 250, the saved value becomes 350.
                user.Increment("money", item.count);
                user.SaveAsync().ContinueWith(t2 => {
                    if(!t2.IsCompleted) {
                        System.inst.broadcast(Event.errorPurchase, new object[] { Error.Unknown });
                        return;
                    }

                    System.inst.broadcast(Event.onPurchase);
                });
            });
        }

        /// <summary>
        /// Buys one unit at price 0 by calling the full overload.
        /// </summary>
        public static void purchaseItem(string itemId) {
            purchaseItem(itemId, 1, 0);    
        }

        /// <summary>
        /// Sends the shop item id, count and price to the purchaseItem cloud function. On "ok" it
        /// refreshes the user and broadcasts onPurchase with no payload.
        /// </summary>
        public static void purchaseItem(string itemId, int count, int price) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "shopItemId", itemId },
                { "count", count },
                { "price", price }
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("purchaseItem", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorPurchase, new object[] { "Unknown" });
                    return;
                }
                
                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onPurchase);
                } else {
                    System.inst.broadcast(Event.errorPurchase, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Uses the same defaults as purchaseItem: count 1 and price 0.
        /// </summary>
        public static void purchaseFunction(string funcId) {
            purchaseFunction(funcId, 1, 0);
        }

        /// <summary>
        /// Buys a function through purchaseFunction. On "ok" the reply's "function" name and
        /// "count" become a Response.Function sent with onExecuteFunction, the same event claimMail
        /// raises for hearts.
        /// </summary>
        public static void purchaseFunction(string funcId, int count, int price) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "funcId", funcId },
                { "count", count },
                { "price", price }
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("purchaseFunction", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorPurchase, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    var func = ret["function"].ToString();
                    // Convert.ToInt32 accepts any numeric reply value that fits in an int, and
                    // rounds a fractional one.
                    var fcount = global::System.Convert.ToInt32(ret["count"]);
                    var data = new Response.Function(func, fcount);
                    System.inst.broadcast(Event.onExecuteFunction, new object[] { data });
                } else {
                    System.inst.broadcast(Event.errorPurchase, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Sends the ItemType's enum name as a string, so renaming an enum member changes what the
        /// server receives. onItemUse carries the same name.
        /// </summary>
        public static void useItem(ItemType item, int count) {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorLoginRequired);
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "item", item.ToString() },
                { "count", count },
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("useItem", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorItemUse, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onItemUse, new object[] { item.ToString() });
                } else {
                    System.inst.broadcast(Event.errorItemUse, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Needs both a Parse login and a Facebook login; if either is missing, it broadcasts
        /// errorHeartRequest with Error.LoginRequired. The friend is identified by its ObjectId. On
        /// "ok" the passed Friend's timeLastRequest is set from the reply's "time".
        /// </summary>
        public static void requestHeart(Friend friend) {
            if(System.inst.isLoginned() == false || FB.IsLoggedIn == false) {
                System.inst.broadcast(Event.errorHeartRequest, new object[] { Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
                { "friendId", friend.ObjectId }
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("requestHeart", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorHeartRequest, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    friend.timeLastRequest = global::System.Convert.ToDateTime(ret["time"]);
                    System.inst.broadcast(Event.onHeartRequest);
                } else {
                    System.inst.broadcast(Event.errorHeartRequest, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Asks the checkAd cloud function for approval. On "ok" it broadcasts onCheckAd with no
        /// payload and does not refetch the user.
        /// </summary>
        public static void checkAd() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorCheckAd, new object[] { Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("checkAd", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorCheckAd, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.broadcast(Event.onCheckAd);
                } else {
                    System.inst.broadcast(Event.errorCheckAd, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Calls the playAd cloud function. On "ok" it starts a user refresh and then broadcasts
        /// onPlayAd.
        /// </summary>
        public static void playAd() {
            if(System.inst.isLoginned() == false) {
                System.inst.broadcast(Event.errorPlayAd, new object[] { Error.LoginRequired });
                return;
            }

            var parameters = new global::System.Collections.Generic.Dictionary<string, object>() {
            };
            ParseCloud.CallFunctionAsync<global::System.Collections.Generic.Dictionary<string, object>>("playAd", parameters).ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorPlayAd, new object[] { "Unknown" });
                    return;
                }

                var ret = t.Result;

                if(string.Compare(ret["ret"].ToString(), "ok") == 0) {
                    System.inst.currentUser.FetchAsync();
                    System.inst.broadcast(Event.onPlayAd);
                } else {
                    System.inst.broadcast(Event.errorPlayAd, new object[] { ret["ret"] });
                }
            });
        }

        /// <summary>
        /// Needs no login. It fetches Notice rows with status 1, newest "date" first, and wraps
        /// them in Response.NoticeGet.
        /// </summary>
        public static void getNotices() {
            var query = new ParseQuery<Notice>().WhereEqualTo("status", 1).OrderByDescending("date");
            query.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorNoticeGet, new object[] { Error.Unknown });
                    return;
                }
                
                var response = new Response.NoticeGet(t.Result);

                System.inst.broadcast(Event.onNoticeGet, new object[] { response });
            });

        }

        /// <summary>
        /// Needs no login. It takes the first Difficulty row whose "stage" matches and broadcasts
        /// that object itself, with no Response wrapper.
        /// </summary>
        public static void getDifficulty(int stage) {
            var query = new ParseQuery<Difficulty>().WhereEqualTo("stage", stage);
            query.FirstAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled) {
                    System.inst.broadcast(Event.errorDifficultyGet, new object[] { Error.Unknown });
                    return;
                }

                System.inst.broadcast(Event.onDifficultyGet, new object[] { t.Result });
            });

        }

        /// <summary>
        /// Loads the DataShopItem, DataCashItem and DataFuncItem tables with three separate,
        /// unfiltered queries. Each result goes to System.inst.updateData as it arrives, in any
        /// order. A failed query is dropped without broadcasting any event.
        /// </summary>
        public static void requestShopItem() {
            var shopItemQuery = new ParseQuery<DataShopItem>();
            shopItemQuery.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled)
                    return;
                
                System.inst.updateData(t.Result);
            });

            var cashItemQuery = new ParseQuery<DataCashItem>();
            cashItemQuery.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled)
                    return;

                System.inst.updateData(t.Result);
            });

            var funcItemQuery = new ParseQuery<DataFuncItem>();
            funcItemQuery.FindAsync().ContinueWith(t => {
                if(t.IsFaulted || t.IsCanceled)
                    return;
                System.inst.updateData(t.Result);
            });
        }
    }
}
