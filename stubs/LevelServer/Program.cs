// Stand-in for the game's shared-maps web service (the six .php endpoints under /BFO2/API/ that the
// editor and shared-maps menus post to). It listens on 127.0.0.1 and is reached through the standard
// proxy setting (HTTP_PROXY=http://127.0.0.1:PORT), so it takes requests in proxy form (absolute URI)
// as well as in origin form, on any host. Maps, downloads, scores and ratings are kept for real in a
// data folder: Maps.xml (the list) and Map<id>.bfo2 (the uploaded level files).
// Usage: LevelServer PORT [DATAFOLDER]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

/// <summary>
/// Main loads Maps.xml from the data folder (or starts an empty list) and accepts loopback
/// connections one after another. For each connection, Serve reads a request line, headers and a
/// Content-Length body, turns a proxy-form target into its path, and parses the body into a form of
/// raw field bytes. It sends POSTs, by path, to handlers that share the static maps document; each
/// handler that changes the document writes Maps.xml again. Serve replies as plain text or XML; an
/// "Error:" answer is sent as plain text, an unknown request gets 404, an exception gets 500, and
/// the connection is then closed.
/// </summary>
static class LevelServer
{
	static string folder;
	static XmlDocument maps = new XmlDocument();
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;
	const int gridColumns = 8;

	static void Main(string[] args)
	{
		int port = int.Parse(args[0]);
		folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "LevelServer");
		Directory.CreateDirectory(folder);
		string list = Path.Combine(folder, "Maps.xml");
		if (File.Exists(list)) maps.Load(list);
		else maps.LoadXml("<Maps/>");

		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("Level server listening on 127.0.0.1:" + port + ", data in " + folder);
		while (true)
		{
			using (TcpClient client = listener.AcceptTcpClient())
			{
				try { Serve(client.GetStream()); }
				catch (Exception e) { Console.WriteLine("Request failed: " + e.Message); }
			}
		}
	}

	// One request a connection: read it, answer it, close.
	static void Serve(NetworkStream stream)
	{
		stream.ReadTimeout = 10000;
		string requestLine = ReadLine(stream);
		if (string.IsNullOrEmpty(requestLine)) return;
		var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		for (string line = ReadLine(stream); !string.IsNullOrEmpty(line); line = ReadLine(stream))
		{
			int colon = line.IndexOf(':');
			if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
		}
		byte[] body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length) : 0];
		stream.ReadExactly(body);

		// The target is "/BFO2/API/X.php" or, through a proxy, "http://host/BFO2/API/X.php".
		string[] parts = requestLine.Split(' ');
		string target = parts.Length > 1 ? parts[1] : "/";
		if (Uri.TryCreate(target, UriKind.Absolute, out Uri uri) && uri.Scheme.StartsWith("http", StringComparison.Ordinal)) target = uri.AbsolutePath;

		int status = 200;
		string contentType = "text/plain; charset=utf-8";
		byte[] reply;
		try
		{
			headers.TryGetValue("Content-Type", out string type);
			Dictionary<string, byte[]> form = ReadForm(type ?? string.Empty, body);
			string answer;
			switch (parts[0] == "POST" ? target : string.Empty)
			{
				case "/BFO2/API/AddMap.php": answer = AddMap(form); break;
				case "/BFO2/API/GetMapData.php": answer = GetMapData(); contentType = "text/xml; charset=utf-8"; break;
				case "/BFO2/API/GetMap.php": answer = GetMap(form); contentType = "text/xml; charset=utf-8"; break;
				case "/BFO2/API/SubmitScore.php": answer = SubmitScore(form); break;
				case "/BFO2/API/SubmitRating.php": answer = SubmitRating(form); break;
				case "/BFO2/API/GetScores.php": answer = GetScores(form); contentType = "text/xml; charset=utf-8"; break;
				default: status = 404; answer = "Error: Unknown request " + parts[0] + " " + target; break;
			}
			if (answer.StartsWith("Error:", StringComparison.Ordinal)) contentType = "text/plain; charset=utf-8";
			reply = Encoding.UTF8.GetBytes(answer);
		}
		catch (Exception e)
		{
			// The map list is read only when the request succeeds, so its failures need a failing status.
			status = 500;
			reply = Encoding.UTF8.GetBytes("Error: " + e.Message);
		}
		Console.WriteLine(parts[0] + " " + target + " -> " + status);
		string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Internal Server Error") +
			"\r\nContent-Type: " + contentType + "\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n";
		byte[] headBytes = Encoding.ASCII.GetBytes(head);
		stream.Write(headBytes, 0, headBytes.Length);
		stream.Write(reply, 0, reply.Length);
		stream.Flush();
	}

	static string ReadLine(Stream stream)
	{
		var line = new StringBuilder();
		for (int b = stream.ReadByte(); b != -1 && b != '\n'; b = stream.ReadByte())
		{
			if (b != '\r') line.Append((char)b);
		}
		return line.ToString();
	}

	// Fields of a url-encoded or multipart form, by name, as raw bytes.
	static Dictionary<string, byte[]> ReadForm(string contentType, byte[] body)
	{
		var form = new Dictionary<string, byte[]>();
		Match boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
		if (contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
		{
			// Latin-1 keeps one char per byte, so positions in the text are positions in the body.
			string text = Encoding.Latin1.GetString(body);
			foreach (string part in text.Split("--" + boundary.Groups[1].Value))
			{
				int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (split < 0) continue;
				Match name = Regex.Match(part.Substring(0, split), "\\bname=\"?([^\";\r\n]+)\"?");
				if (!name.Success) continue;
				string value = part.Substring(split + 4);
				if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
				form[name.Groups[1].Value] = Encoding.Latin1.GetBytes(value);
			}
		}
		else
		{
			foreach (string pair in Encoding.ASCII.GetString(body).Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = Encoding.UTF8.GetBytes(eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1)));
			}
		}
		return form;
	}

	static string Field(Dictionary<string, byte[]> form, string name)
	{
		return form.TryGetValue(name, out byte[] value) ? Encoding.UTF8.GetString(value).Trim() : string.Empty;
	}

	static XmlElement FindMap(Dictionary<string, byte[]> form)
	{
		return maps.DocumentElement.SelectSingleNode("Map[@M='" + Field(form, "MapID").Replace("'", string.Empty) + "']") as XmlElement;
	}

	static string MapFile(XmlElement map)
	{
		return Path.Combine(folder, "Map" + map.GetAttribute("M") + ".bfo2");
	}

	static void Save()
	{
		maps.Save(Path.Combine(folder, "Maps.xml"));
	}

	static string AddMap(Dictionary<string, byte[]> form)
	{
		string name = Field(form, "Name"), author = Field(form, "Author"), authorKey = Field(form, "AuthorKey"), description = Field(form, "Description");
		if (name == string.Empty || author == string.Empty || authorKey == string.Empty || description == string.Empty) return "Error: Name, author and description are required";
		if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Trim('.') == string.Empty) return "Error: The map name cannot be used as a file name";
		if (!float.TryParse(Field(form, "Width"), NumberStyles.Float, inv, out float width) || !float.TryParse(Field(form, "Height"), NumberStyles.Float, inv, out float height) || width <= 0 || height <= 0)
			return "Error: Width and height must be positive numbers";
		if (!form.TryGetValue("File", out byte[] file) || file.Length == 0) return "Error: No level file";
		try { ReadLevel(file); }
		catch (Exception) { return "Error: The level file could not be read"; }

		XmlElement map = null;
		foreach (XmlElement m in maps.DocumentElement.SelectNodes("Map"))
		{
			if (m.GetAttribute("N") != name) continue;
			if (m.GetAttribute("K") != authorKey) return "Error: A map named " + name + " already exists";
			map = m;
		}
		string result = "Success: Map updated";
		if (map == null)
		{
			// A new map takes the next id and the first free grid cell, row by row.
			int id = 1, cell = 0;
			var cells = new HashSet<string>();
			foreach (XmlElement m in maps.DocumentElement.SelectNodes("Map"))
			{
				id = Math.Max(id, int.Parse(m.GetAttribute("M")) + 1);
				cells.Add(m.GetAttribute("X") + "," + m.GetAttribute("Y"));
			}
			while (cells.Contains((cell % gridColumns) + "," + (cell / gridColumns))) cell++;
			map = maps.CreateElement("Map");
			map.SetAttribute("M", id.ToString(inv));
			map.SetAttribute("X", (cell % gridColumns).ToString(inv));
			map.SetAttribute("Y", (cell / gridColumns).ToString(inv));
			map.SetAttribute("N", name);
			map.SetAttribute("K", authorKey);
			map.SetAttribute("L", "0");
			maps.DocumentElement.AppendChild(map);
			result = "Success: Map published";
		}
		map.SetAttribute("A", author);
		map.SetAttribute("D", description);
		map.SetAttribute("W", width.ToString(inv));
		map.SetAttribute("H", height.ToString(inv));
		map.SetAttribute("E", Field(form, "Email"));
		File.WriteAllBytes(MapFile(map), file);
		Save();
		return result;
	}

	static XmlDocument ReadLevel(byte[] file)
	{
		XmlDocument level = new XmlDocument();
		level.XmlResolver = null;
		using (var s = new MemoryStream(file)) level.Load(s);
		return level;
	}

	static string GetMapData()
	{
		var output = new StringBuilder();
		var settings = new XmlWriterSettings { OmitXmlDeclaration = true };
		using (XmlWriter w = XmlWriter.Create(output, settings))
		{
			w.WriteStartElement("Data");
			foreach (XmlElement map in maps.DocumentElement.SelectNodes("Map"))
			{
				w.WriteStartElement("Level");
				foreach (string a in new[] { "M", "X", "Y", "W", "H", "N", "A", "D" }) w.WriteAttributeString(a, map.GetAttribute(a));
				w.WriteAttributeString("S", Average(map, "Score", "T").ToString(inv));
				w.WriteAttributeString("R", Average(map, "Rating", "V").ToString(inv));
				w.WriteAttributeString("C", map.SelectNodes("Rating").Count.ToString(inv));
				w.WriteAttributeString("L", map.GetAttribute("L"));
				WriteLevelInfo(w, ReadLevel(File.ReadAllBytes(MapFile(map))));
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		return output.ToString();
	}

	// Stars, lanes, player colours and objectives of a level file, as the editor menu reads them.
	static void WriteLevelInfo(XmlWriter w, XmlDocument level)
	{
		foreach (XmlElement star in level.SelectNodes("/Data/Stars/Star"))
		{
			w.WriteStartElement("S");
			w.WriteAttributeString("X", star.GetAttribute("CenterPointX"));
			w.WriteAttributeString("Y", star.GetAttribute("CenterPointY"));
			w.WriteAttributeString("P", star.GetAttribute("Player"));
			w.WriteEndElement();
		}
		// Lanes are listed once whichever way round they are stored; a lane from a star to itself is dropped.
		var lanes = new HashSet<string>();
		foreach (XmlElement lane in level.SelectNodes("/Data/Lanes/StarLanePath"))
		{
			string a = lane.GetAttribute("Index1").Trim(), b = lane.InnerText.Trim();
			if (a == b || !lanes.Add(a + "," + b) || lanes.Contains(b + "," + a)) continue;
			w.WriteStartElement("L");
			w.WriteAttributeString("A", a);
			w.WriteAttributeString("B", b);
			w.WriteEndElement();
		}
		foreach (XmlElement player in level.SelectNodes("/Data/Players/Player"))
		{
			w.WriteStartElement("C");
			w.WriteAttributeString("R", player.GetAttribute("ColorR"));
			w.WriteAttributeString("G", player.GetAttribute("ColorG"));
			w.WriteAttributeString("B", player.GetAttribute("ColorB"));
			w.WriteEndElement();
		}
		XmlNode objectives = level.SelectSingleNode("/Data/Events/Event");
		if (objectives == null) return;
		foreach (XmlNode element in objectives.ChildNodes)
		{
			XmlAttribute text = element.Attributes?["Objective"];
			if (text == null || text.Value == "#Description not available#") continue;
			w.WriteStartElement("O");
			w.WriteAttributeString("D", text.Value);
			w.WriteEndElement();
		}
	}

	static float Average(XmlElement map, string entry, string attribute)
	{
		XmlNodeList list = map.SelectNodes(entry);
		if (list.Count == 0) return 0;
		return list.Cast<XmlElement>().Average(e => float.Parse(e.GetAttribute(attribute), inv));
	}

	static string GetMap(Dictionary<string, byte[]> form)
	{
		XmlElement map = FindMap(form);
		if (map == null) return "Error: Map not found";
		string level = File.ReadAllText(MapFile(map));
		map.SetAttribute("L", (int.Parse(map.GetAttribute("L")) + 1).ToString(inv));
		Save();
		return level;
	}

	// The entry of this author key under the map, made when missing.
	static XmlElement Entry(XmlElement map, string entry, string authorKey)
	{
		foreach (XmlElement e in map.SelectNodes(entry))
		{
			if (e.GetAttribute("K") == authorKey) return e;
		}
		XmlElement made = maps.CreateElement(entry);
		made.SetAttribute("K", authorKey);
		map.AppendChild(made);
		return made;
	}

	// One time per author key: the best one.
	static string SubmitScore(Dictionary<string, byte[]> form)
	{
		XmlElement map = FindMap(form);
		string authorKey = Field(form, "AuthorKey");
		if (map == null || authorKey == string.Empty || !float.TryParse(Field(form, "Score"), NumberStyles.Float, inv, out float time) || time <= 0) return "Error: Could not submit score";
		XmlElement score = Entry(map, "Score", authorKey);
		score.SetAttribute("P", Field(form, "Author"));
		if (score.GetAttribute("T") == string.Empty || time < float.Parse(score.GetAttribute("T"), inv)) score.SetAttribute("T", time.ToString(inv));
		Save();
		return "Success: " + Average(map, "Score", "T").ToString(inv);
	}

	// One rating per author key; rating 0 withdraws it.
	static string SubmitRating(Dictionary<string, byte[]> form)
	{
		XmlElement map = FindMap(form);
		string authorKey = Field(form, "AuthorKey");
		if (map == null || authorKey == string.Empty || !float.TryParse(Field(form, "Rating"), NumberStyles.Float, inv, out float value) || value < 0) return "Error: Could not submit rating";
		XmlElement rating = Entry(map, "Rating", authorKey);
		if (value == 0) map.RemoveChild(rating);
		else rating.SetAttribute("V", value.ToString(inv));
		Save();
		return "Success: " + Average(map, "Rating", "V").ToString(inv);
	}

	static string GetScores(Dictionary<string, byte[]> form)
	{
		XmlElement map = FindMap(form);
		if (map == null) return "Error: Could not get high scores";
		var output = new StringBuilder();
		using (XmlWriter w = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true }))
		{
			w.WriteStartElement("Data");
			foreach (XmlElement score in map.SelectNodes("Score").Cast<XmlElement>().OrderBy(s => float.Parse(s.GetAttribute("T"), inv)))
			{
				w.WriteStartElement("S");
				w.WriteAttributeString("P", score.GetAttribute("P"));
				w.WriteAttributeString("T", score.GetAttribute("T"));
				w.WriteEndElement();
			}
			w.WriteEndElement();
		}
		return output.ToString();
	}
}
