// Stand-in for the game's stats and leaderboard server: a plain in-memory HTTP server on 127.0.0.1.
// Every request is a GET whose query holds "mode" and that mode's fields; every answer is text lines.
//   mode=check      -> "OK"
//   mode=game       -> the new game's id (1, 2, ...)
//   mode=convoy     -> "OK" (stored under gameid), or "0" for an unknown game
//   mode=highscore  -> the entry's rank on its board (1 + the entries ahead of it), or "0" when the
//                      gameid is unknown (an id of 0 is not saved)
//   mode=minscore   -> two lines: the lowest listed score and the slowest listed time; "0" each while
//                      the board lists fewer than ListSize entries
//   mode=list       -> one line per listed entry: rank \t name \t score \t time \t gameid
// A board is picked by difficulty, gametype and gameindex; higher scores come first, then faster times.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StatsServerStandIn
{
	public class StatsServer
	{
		public class Entry
		{
			public string Name;
			public int Score;
			public float Time;
			public int GameID;

			// true when this entry is listed ahead of other
			public bool Before(Entry other)
			{
				return Score > other.Score || (Score == other.Score && Time < other.Time);
			}
		}

		public int ListSize = 100;
		public readonly List<NameValueCollection> Games = new List<NameValueCollection>();
		public readonly List<NameValueCollection> Convoys = new List<NameValueCollection>();
		public readonly Dictionary<string, List<Entry>> Boards = new Dictionary<string, List<Entry>>();

		readonly object m_lock = new object();
		HttpListener m_listener;
		Thread m_thread;

		/// <summary>Starts listening on 127.0.0.1:port (a free port when 0); returns the base URL.</summary>
		public string Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			string url = "http://127.0.0.1:" + port + "/";
			m_listener = new HttpListener();
			m_listener.Prefixes.Add(url);
			m_listener.Start();
			m_thread = new Thread(Serve);
			m_thread.IsBackground = true;
			m_thread.Start();
			return url;
		}

		public void Stop()
		{
			m_listener.Close();
			m_thread.Join();
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch (Exception)
				{
					return;		// stopped
				}

				int status = 200;
				string reply;
				lock (m_lock)
				{
					reply = Answer(context.Request.QueryString);
				}
				if (reply == null)
				{
					status = 400;
					reply = "unknown mode";
				}

				byte[] body = Encoding.UTF8.GetBytes(reply);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		static int Int(NameValueCollection query, string key)
		{
			int value;
			int.TryParse(query[key], out value);
			return value;
		}

		List<Entry> Board(NameValueCollection query)
		{
			string key = Int(query, "difficulty") + "/" + Int(query, "gametype") + "/" + Int(query, "gameindex");
			List<Entry> board;
			if (!Boards.TryGetValue(key, out board))
			{
				board = new List<Entry>();
				Boards[key] = board;
			}
			return board;
		}

		string Answer(NameValueCollection query)
		{
			switch (query["mode"])
			{
			case "check":
				return "OK";

			case "game":
				Games.Add(new NameValueCollection(query));
				return Games.Count.ToString();

			case "convoy":
			{
				int gameID = Int(query, "gameid");
				if (gameID < 1 || gameID > Games.Count)
					return "0";
				Convoys.Add(new NameValueCollection(query));
				return "OK";
			}

			case "highscore":
			{
				Entry entry = new Entry();
				entry.GameID = Int(query, "gameid");
				if (entry.GameID < 1 || entry.GameID > Games.Count)
					return "0";
				entry.Name = (query["playername"] ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
				entry.Score = Int(query, "score");
				float.TryParse(query["time"], out entry.Time);

				List<Entry> board = Board(query);
				int ahead = 0;
				foreach (Entry e in board)
					if (e.Before(entry))
						ahead++;
				board.Insert(ahead, entry);
				return (ahead + 1).ToString();
			}

			case "minscore":
			{
				List<Entry> board = Board(query);
				if (board.Count < ListSize)
					return "0\n0";
				Entry last = board[ListSize - 1];
				return last.Score + "\n" + last.Time;
			}

			case "list":
			{
				List<Entry> board = Board(query);
				StringBuilder text = new StringBuilder();
				for (int i = 0; i < board.Count && i < ListSize; i++)
				{
					Entry e = board[i];
					text.Append(i + 1).Append('\t').Append(e.Name).Append('\t').Append(e.Score).Append('\t')
						.Append(e.Time).Append('\t').Append(e.GameID).Append('\n');
				}
				return text.ToString();
			}
			}
			return null;
		}
	}
}
