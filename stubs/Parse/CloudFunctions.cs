// Stands in for the game's Parse Cloud Code: the cloud functions the client calls (login, connect, Facebook link,
// stage reports, mail, rewards, achievements, purchases, items, heart requests, ads), working on ParseServer's rows.
// Every answer carries "ret" ("ok" or an error name the client forwards).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Row = System.Collections.Generic.Dictionary<string, object>;

namespace Parse
{
	static class CloudFunctions
	{
		const int Unclaimed = 0, Claimed = 1, HeartRequest = 0, HeartSend = 1, AdsPerDay = 10;

		internal static Row Call(string name, IDictionary<string, object> p, Row me)
		{
			if (name == "checkClient") return Ret("ok");	// every client version is served
			if (me == null) return Ret("LoginRequired");
			var now = DateTime.UtcNow;
			var player = PlayerOf(me);
			switch (name)
			{
			case "login":
				if (player == null) me["player"] = new ParseServer.Pointer("Player", ParseServer.Add("Player", new Row { { "name", me.GetValueOrDefault("name") ?? "" }, { "stage", 0 } }));
				return Ret("ok");
			case "connect":
				var logKey = ParseServer.Add("LogConnect", new Row { { "user", Ptr("_User", me) }, { "player", me.GetValueOrDefault("player") }, { "date", now } });
				me["connectKey"] = logKey;
				return Ret("ok", "log_key", logKey);
			case "linkFacebook":
			{
				var fbId = S(p, "facebookId");
				if (string.IsNullOrEmpty(fbId)) return Ret("FacebookIdRequired");
				var linked = ParseServer.FirstRow("Player", r => S(r, "linkId") == "fb://" + fbId);
				if (linked != null && linked != player)
				{	// the Facebook account already has a player (another device): this user plays it from now on
					if (!me.ContainsKey("ownPlayer")) me["ownPlayer"] = me["player"];
					me["player"] = Ptr("Player", linked);
					player = linked;
				}
				player["facebookId"] = me["facebookId"] = fbId;
				player["name"] = me["name"] = S(p, "name");
				player["linkId"] = "fb://" + fbId;
				return Ret("ok");
			}
			case "unlinkFacebook":
				if (me.GetValueOrDefault("ownPlayer") is ParseServer.Pointer own) { me["player"] = own; me.Remove("ownPlayer"); }
				else if (player != null) { player.Remove("facebookId"); player.Remove("linkId"); }
				me.Remove("facebookId");
				return Ret("ok");
			case "startStage":
				return Ret("ok", "play_id", ParseServer.Add("LogPlay", new Row { { "user", Ptr("_User", me) }, { "player", me["player"] }, { "stage", I(p, "stage") }, { "status", "start" }, { "timeStart", now } }));
			case "completeStage":
			{
				int stage = I(p, "stage"), score = I(p, "score");
				var play = Play(p, "complete");
				var row = ScoreOf(me, stage);
				if (play != null || score > 0) row["countTry"] = I(row, "countTry") + 1;
				if (score > 0)
				{
					row["countSuccess"] = I(row, "countSuccess") + 1;
					if (I(row, "countSuccess") == 1) row["countTryFirstClear"] = I(row, "countTry");
					row["scoreTotal"] = I(row, "scoreTotal") + score;
					if (score > I(row, "scoreMax")) { row["scoreMax"] = score; row["bestPlayId"] = S(p, "play_id"); }
					player["stage"] = Math.Max(I(player, "stage"), stage);
					me["stage"] = Math.Max(I(me, "stage"), stage);
				}
				if (V(p, "characters") is IEnumerable chars)
					foreach (IDictionary<string, object> c in chars)
					{
						var ch = ParseServer.Row(S(c, "id"));
						if (ch == null || !ParseServer.Same(ch.GetValueOrDefault("owner"), me["player"]))
							ch = ParseServer.FirstRow("Character", r => ParseServer.Same(r.GetValueOrDefault("owner"), me["player"]) && S(r, "type") == S(c, "type"))
								?? ParseServer.Row(ParseServer.Add("Character", new Row { { "owner", me["player"] } }));
						foreach (var key in new[] { "type", "level", "weapon", "armor", "skill" }) ch[key] = V(c, key);
					}
				return Ret("ok");
			}
			case "failStage":
			{
				var row = ScoreOf(me, I(p, "stage"));
				row["countTry"] = I(row, "countTry") + 1;
				Play(p, "fail");
				return Ret("ok");
			}
			case "claimMail":
			{
				var mail = Owned("Mail", S(p, "mailId"), me);
				if (mail == null) return Ret("MailInvalid");
				if (I(mail, "status") != Unclaimed) return Ret("MailAlreadyClaimed");
				mail["status"] = Claimed;
				mail["timeClaimed"] = now;
				if (I(mail, "type") == HeartRequest)	// answering a friend's request sends a heart back
					ParseServer.Add("Mail", new Row { { "owner", mail["sender"] }, { "sender", me["player"] }, { "type", HeartSend }, { "status", Unclaimed } });
				return Ret("ok", "heart", I(mail, "type") == HeartSend ? 1 : 0, "time", now);
			}
			case "claimReward":
			{
				var reward = Owned("Reward", S(p, "rewardId"), me);
				if (reward == null) return Ret("RewardInvalid");
				if (I(reward, "status") == Claimed) return Ret("RewardAlreadyClaimed");
				me["money"] = I(me, "money") + I(reward, "money");
				reward["status"] = Claimed;
				reward["timeClaimed"] = now;
				return Ret("ok", "time", now);
			}
			case "completeAchieve":
			case "claimAchieve":
			{
				var id = S(p, "achieveId");
				var data = ParseServer.FirstRow("DataRewardItem", r => S(r, "dataId") == id);	// the server's achievements
				if (data == null) return Ret("AchieveInvalid");
				var achieve = ParseServer.FirstRow("Achieve", r => ParseServer.Same(r.GetValueOrDefault("player"), me["player"]) && S(r, "achieveId") == id);
				if (name == "completeAchieve")
				{
					if (achieve == null) ParseServer.Add("Achieve", new Row { { "player", me["player"] }, { "achieveId", id }, { "status", 1 } });
					else if (I(achieve, "status") >= 1) return Ret("AchieveAlreadyCompleted");
					else achieve["status"] = 1;
					return Ret("ok");
				}
				if (achieve == null || I(achieve, "status") == 0) return Ret("AchieveNotCompleted");
				if (I(achieve, "status") == 2) return Ret("AchieveAlreadyClaimed");
				achieve["status"] = 2;
				me["money"] = I(me, "money") + I(data, "count");	// the server's reward per step
				return Ret("ok");
			}
			case "purchaseApple":
			case "purchaseGoogle":
			{
				var tid = S(p, "transactionID");
				var product = Billing.ProductOfReceipt(tid, S(p, "payload"));	// the store's check of the receipt
				if (product == null) return Ret("ReceiptInvalid");
				if (ParseServer.FirstRow("Purchase", r => S(r, "transactionId") == tid) != null) return Ret("PurchaseAlreadyExists");
				var item = ParseServer.FirstRow("DataCashItem", r => S(r, "dataId") == product);
				if (item == null) return Ret("ItemInvalid");
				ParseServer.Add("Purchase", new Row { { "user", Ptr("_User", me) }, { "player", me["player"] }, { "status", "complete" }, { "cashItem", Ptr("DataCashItem", item) },
					{ "transactionId", tid }, { "store", name == "purchaseApple" ? "Apple" : "Google" }, { "timeComplete", now } });
				me["money"] = I(me, "money") + I(item, "count");
				return Ret("ok");
			}
			case "purchaseItem":
			case "purchaseFunction":
			{
				var id = S(p, name == "purchaseItem" ? "shopItemId" : "funcId");
				var item = ParseServer.FirstRow(name == "purchaseItem" ? "DataShopItem" : "DataFuncItem", r => S(r, "dataId") == id);
				if (item == null) return Ret("ItemInvalid");
				int count = Math.Max(1, I(p, "count")), price = I(p, "price") > 0 ? I(p, "price") : I(item, "price") * count;
				if (I(me, "money") < price) return Ret("MoneyNotEnough");
				me["money"] = I(me, "money") - price;
				me["itemRevive"] = I(me, "itemRevive") + I(item, "countRevive") * count;
				me["itemTime"] = I(me, "itemTime") + I(item, "countTime") * count;
				if (name == "purchaseFunction")
				{	// func_<result>, where every func_heart_<n> fills hearts
					var function = id.StartsWith("func_") ? id.Substring(5) : id;
					return Ret("ok", "function", Regex.IsMatch(function, @"^heart_\d+$") ? "heart_fill" : function, "count", count);
				}
				return Ret("ok");
			}
			case "useItem":
			{
				var key = S(p, "item") == "Revive" ? "itemRevive" : S(p, "item") == "Time" ? "itemTime" : null;
				if (key == null) return Ret("ItemInvalid");
				int count = Math.Max(1, I(p, "count"));
				if (I(me, key) < count) return Ret("ItemNotEnough");
				me[key] = I(me, key) - count;
				return Ret("ok");
			}
			case "requestHeart":
			{
				var friend = ParseServer.Row(S(p, "friendId"));
				if (friend == null || !ParseServer.Same(friend.GetValueOrDefault("owner"), me["player"])) return Ret("FriendInvalid");
				var to = friend["friendee"];
				if (ParseServer.FirstRow("Mail", r => Equals(r.GetValueOrDefault("owner"), to) && Equals(r.GetValueOrDefault("sender"), me["player"])
					&& I(r, "type") == HeartRequest && I(r, "status") == Unclaimed) != null) return Ret("MailAlreadyExists");
				ParseServer.Add("Mail", new Row { { "owner", to }, { "sender", me["player"] }, { "type", HeartRequest }, { "status", Unclaimed } });
				friend["timeLastRequest"] = now;
				return Ret("ok", "time", now);
			}
			case "checkAd":
			case "playAd":
			{
				int watched = Equals(me.GetValueOrDefault("adDate"), now.Date) ? I(me, "adCount") : 0;
				if (watched >= AdsPerDay) return Ret("AdLimitReached");
				if (name == "checkAd") return Ret("ok");
				me["adDate"] = now.Date;
				me["adCount"] = watched + 1;
				var gems = ParseServer.FirstRow("DataCashItem", r => S(r, "dataId") == "gem_ad");
				if (gems != null) me["money"] = I(me, "money") + I(gems, "count");
				return Ret("ok");
			}
			}
			throw new Exception("Invalid function: " + name);
		}

		static Row Ret(string ret, params object[] pairs)
		{
			var r = new Row { { "ret", ret } };
			for (int i = 0; i < pairs.Length; i += 2) r[(string)pairs[i]] = pairs[i + 1];
			return r;
		}

		static object V(IDictionary<string, object> r, string key) { return r.TryGetValue(key, out var v) ? v : null; }
		static int I(IDictionary<string, object> r, string key) { return r.TryGetValue(key, out var v) && v != null ? Convert.ToInt32(v) : 0; }
		static string S(IDictionary<string, object> r, string key) { return V(r, key)?.ToString(); }
		static ParseServer.Pointer Ptr(string className, Row row) { return new ParseServer.Pointer(className, (string)row["objectId"]); }
		static Row PlayerOf(Row me) { return ParseServer.Row((me.GetValueOrDefault("player") as ParseServer.Pointer)?.ObjectId); }

		static Row Owned(string className, string id, Row me)
		{
			var row = ParseServer.FirstRow(className, r => S(r, "objectId") == id);
			return row != null && ParseServer.Same(row.GetValueOrDefault("owner"), me["player"]) ? row : null;
		}

		static Row ScoreOf(Row me, int stage)
		{
			return ParseServer.FirstRow("Score", r => ParseServer.Same(r.GetValueOrDefault("player"), me["player"]) && I(r, "stage") == stage)
				?? ParseServer.Row(ParseServer.Add("Score", new Row { { "player", me["player"] }, { "stage", stage }, { "scoreMax", 0 }, { "scoreTotal", 0 }, { "countTry", 0 }, { "countSuccess", 0 } }));
		}

		static Row Play(IDictionary<string, object> p, string status)
		{
			var play = ParseServer.FirstRow("LogPlay", r => S(r, "objectId") == S(p, "play_id"));
			if (play != null) { play["status"] = status; play["score"] = I(p, "score"); play["time"] = I(p, "time"); }
			return play;
		}
	}
}
