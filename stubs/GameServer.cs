// Stands in for the game's backend, the web scripts behind the made-up hosts in the game's URLs
// (server time, announcement, daily deck, player IDs, daily scores, dungeons, likes, plays,
// dungeon scores, share images, players' pictures): a small HTTP server on 127.0.0.1 that answers
// each path from what it was sent, kept in memory. The engine stand-in's WWW sends every URL here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public static class GameServer
{
	// The protocol's Rijndael key and IV, the constants of the game's daily deck decrypter.
	const string Key = "YOUR_32_BYTE_DECRYPTION_KEY_HERE";
	const string IV = "YOUR_32_BYTE_DECRYPTION_IV_HERE_";
	const int PageSize = 10;
	// The share images and the players' pictures: a blank 1024 x 512 PNG (the renderer is not here).
	const string Picture = "picture";
	static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAABAAAAAIAAQAAAAA0tiMUAAABGUlEQVR42u3OIQEAAAACIP+f1hkWWEB6FgEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBgXdg4/gO8ixeXggAAAAASUVORK5CYII=");

	// The special cards' names, the game's specialCardTypes.cardTypes.
	static readonly string[] SpecialCards = {
		"sap", "vanish", "leech", "sacrifice", "potionMorph", "killingBlow", "exchange",
		"steal", "swipe", "bash", "reflect", "betrayal", "revive", "frenzy", "deadlyShot",
		"trade", "swap", "morph", "buff", "midas", "abilityMorph", "trap",
		"shield", "bleed", "suicide", "bloodpact", "headhunt", "battlecry", "resurrect",
		"duplicate", "poisen", "doom", "bribe", "stab", "heist", "tame",
		"feast", "chaos", "faith", "champion" };

	class Dungeon { public string ID, name, creator, cards, player, totalcards; public int plays; public HashSet<string> likes = new HashSet<string>(); }
	class Score { public string date, dungeonID, id, username, cards, result; public int score; }

	static TcpListener listener;
	static readonly object gate = new object();
	static int lastPlayerID, lastDungeonID;
	static List<Dungeon> dungeons = new List<Dungeon>();
	static List<Score> dailyScores = new List<Score>();
	static List<Score> dungeonScores = new List<Score>();

	/// <summary>The server's clock; null is the machine's.</summary>
	public static DateTime? Now;
	/// <summary>The announcement: a new date shows the message once, "empty" shows nothing.</summary>
	public static string MessageDate = "0", Message = "empty";

	public static string Address { get; private set; }

	/// <summary>Starts listening on a free port of 127.0.0.1; returns "http://127.0.0.1:PORT".</summary>
	public static string Start()
	{
		if (listener != null) return Address;
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(Serve) { IsBackground = true }.Start(listener);
		return Address;
	}

	public static void Stop()
	{
		if (listener == null) return;
		listener.Stop();
		listener = null;
	}

	/// <summary>Forgets every player, dungeon, like, play and score; the clock and announcement go back to their defaults.</summary>
	public static void Reset()
	{
		lock (gate)
		{
			lastPlayerID = lastDungeonID = 0;
			dungeons.Clear();
			dailyScores.Clear();
			dungeonScores.Clear();
			Now = null;
			MessageDate = "0";
			Message = "empty";
		}
	}

	static void Serve(object state)
	{
		TcpListener server = (TcpListener)state;
		while (true)
		{
			TcpClient client;
			try { client = server.AcceptTcpClient(); }
			catch (Exception) { return; }
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string[] request = (reader.ReadLine() ?? "").Split(' ');
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }
					string target = request.Length > 1 ? request[1] : "/";
					int q = target.IndexOf('?');
					string path = q < 0 ? target : target.Substring(0, q);
					Dictionary<string, string> query = new Dictionary<string, string>();
					if (q >= 0)
						foreach (string pair in target.Substring(q + 1).Split('&'))
						{
							int e = pair.IndexOf('=');
							if (e > 0) query[pair.Substring(0, e)] = Uri.UnescapeDataString(pair.Substring(e + 1));
						}
					string body;
					lock (gate) body = Answer(path, query);
					byte[] content = body == Picture ? BlankPng : Encoding.UTF8.GetBytes(body ?? "not found");
					byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
						+ "\r\nContent-Type: " + (body == Picture ? "image/png" : "text/plain") + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(content, 0, content.Length);
				}
				catch (IOException) { }
			}
		}
	}

	// The reply to one request, or null for a path the backend lacks.
	static string Answer(string path, Dictionary<string, string> query)
	{
		if (path == "/") return "ok";
		if (path == "/time") return (Now ?? DateTime.Now).ToString("ddMMyyyyHHmmss", CultureInfo.InvariantCulture);
		if (path.EndsWith("/message/index.php"))
			return JsonConvert.SerializeObject(new { message = new[] { new { data = new[] { new { date = MessageDate, message = Message } } } } });
		if (path.Contains("TwitterImage") || path.EndsWith(".png")) return Picture;
		try
		{
			switch (path.Substring(path.LastIndexOf('/') + 1))
			{
			case "getNewDailyDeck.php": return Encrypt(DailyDeck(int.Parse(query["year"]), int.Parse(query["month"]), int.Parse(query["day"])));
			case "getID.php": return (++lastPlayerID).ToString();
			case "insertDailyDeckHighscore.php":
				Score daily = new Score { date = query["date"], id = query["id"], username = query["username"], score = int.Parse(query["score"]), result = query["result"] };
				dailyScores.RemoveAll(s => s.date == daily.date && s.id == daily.id);
				dailyScores.Add(daily);
				return "ok";
			case "getDailyDeckHighscore.php":
				return JsonConvert.SerializeObject(new { highscores = DailyRanking(query).Select(s => new { result = s.result, score = s.score.ToString(), username = s.username }) });
			case "getDailyDeckUserScore.php":
				List<Score> ranking = DailyRanking(query);
				return JsonConvert.SerializeObject(new { playerScore = ranking.Where(s => s.id == query["id"]).Select(s => new { result = s.result, rank = (ranking.IndexOf(s) + 1).ToString(), score = s.score.ToString(), username = s.username }) });
			case "uploadDungeon.php":
				// name#creator#cards#health#totalCards
				string[] info = Decrypt(query["info"]).Split('#');
				if (info.Length != 5) return "error";
				Dungeon dungeon = new Dungeon { ID = (++lastDungeonID).ToString(), name = info[0], creator = info[1], cards = info[2], player = info[3], totalcards = info[4] };
				dungeons.Add(dungeon);
				return dungeon.ID;
			case "getDungeons.php":
				// Newest first, PageSize from the "start"th on.
				return JsonConvert.SerializeObject(new { dungeons = Enumerable.Reverse(dungeons).Skip(int.Parse(query["start"])).Take(PageSize).Select(d => new {
					d.ID, d.name, d.creator, d.cards, d.player, d.totalcards, rating = d.likes.Count.ToString(), plays = d.plays.ToString() }) });
			case "checkLike.php": return FindDungeon(query).likes.Contains(query["playerID"]) ? "liked" : "empty";
			case "like.php": FindDungeon(query).likes.Add(query["playerID"]); return "ok";
			case "uploadPlayedForDungeon.php": FindDungeon(query).plays++; return "ok";
			case "getPlayerScoreForDungeon.php":
				Score own = dungeonScores.FirstOrDefault(s => s.dungeonID == query["dungeonID"] && s.id == query["playerID"]);
				return own == null ? "empty" : own.score.ToString();
			case "uploadScoreForDungeon.php":
				// dungeonID#ID#username#score#cards#new|update
				string[] upload = Decrypt(query["info"]).Split('#');
				if (upload.Length != 6) return "error";
				dungeonScores.RemoveAll(s => s.dungeonID == upload[0] && s.id == upload[1]);
				dungeonScores.Add(new Score { dungeonID = upload[0], id = upload[1], username = upload[2], score = int.Parse(upload[3]), cards = upload[4] });
				return "ok";
			case "getHighscoreForDungeon.php":
				List<Score> scores = dungeonScores.Where(s => s.dungeonID == query["dungeonID"]).OrderByDescending(s => s.score).ToList();
				if (scores.Count == 0) return "{\"highscore\":[]}";
				return JsonConvert.SerializeObject(new { highscore = new[] { new { score = scores.Select(s => new { playerName = s.username, score = s.score.ToString(), cards = s.cards }) } } });
			}
		}
		catch (Exception) { return "error"; }
		return null;
	}

	static Dungeon FindDungeon(Dictionary<string, string> query)
	{
		return dungeons.First(d => d.ID == query["dungeonID"]);
	}

	// The day's scores, wins first, each best score first.
	static List<Score> DailyRanking(Dictionary<string, string> query)
	{
		string date = int.Parse(query["year"]) + "-" + int.Parse(query["month"]) + "-" + int.Parse(query["day"]);
		return dailyScores.Where(s => s.date == date).OrderBy(s => s.result != "win").ThenByDescending(s => s.score).ToList();
	}

	// The day's deck, the same for everyone on that date: the normal deck's 30 cards and 9 player
	// magic cards, 5 enemy magic cards and 5 special cards, shuffled. A card is its value and
	// suit ("5H"; 10 is "1"), a special card its name.
	static string DailyDeck(int year, int month, int day)
	{
		System.Random random = new System.Random(year * 10000 + month * 100 + day);
		List<string> deck = new List<string>();
		foreach (string suit in new[] { "C", "S" })
			for (int v = 2; v <= 7; v++) deck.Add(Card(v, suit));
		foreach (string suit in new[] { "D", "H", "M" })
			for (int v = 2; v <= 10; v++) deck.Add(Card(v, suit));
		List<int> enemyMagic = Enumerable.Range(2, 9).ToList();
		List<string> specials = SpecialCards.ToList();
		for (int i = 0; i < 5; i++)
		{
			int m = random.Next(enemyMagic.Count);
			deck.Add(Card(enemyMagic[m], "M"));
			enemyMagic.RemoveAt(m);
			int s = random.Next(specials.Count);
			deck.Add(specials[s]);
			specials.RemoveAt(s);
		}
		for (int n = deck.Count - 1; n > 0; n--)
		{
			int k = random.Next(n + 1);
			string card = deck[n];
			deck[n] = deck[k];
			deck[k] = card;
		}
		return string.Join(",", deck);
	}

	static string Card(int value, string suit)
	{
		return (value == 10 ? "1" : value.ToString()) + suit;
	}

	static RijndaelManaged Cipher()
	{
		return new RijndaelManaged { Padding = PaddingMode.Zeros, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256,
			Key = Encoding.ASCII.GetBytes(Key), IV = Encoding.ASCII.GetBytes(IV) };
	}

	static string Encrypt(string text)
	{
		byte[] plain = Encoding.ASCII.GetBytes(text);
		using (ICryptoTransform encryptor = Cipher().CreateEncryptor())
			return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
	}

	static string Decrypt(string text)
	{
		byte[] cipher = Convert.FromBase64String(text);
		using (ICryptoTransform decryptor = Cipher().CreateDecryptor())
			return Encoding.ASCII.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length)).TrimEnd('\0');
	}
}
