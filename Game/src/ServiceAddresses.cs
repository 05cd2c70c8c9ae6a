using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// Points the fixed service addresses named in the code at the places Data/addresses.txt gives:
/// each line is "fixed-prefix replacement-prefix"; the first matching prefix is replaced.
/// </summary>
public static class ServiceAddresses
{
	static List<string[]> map;
	static string mapFolder;

	public static string Map(string url) {
		string folder = Application.dataPath;
		if( map == null || mapFolder != folder ) {
			List<string[]> lines = new List<string[]>();
			string file = Path.Combine(folder, "addresses.txt");
			if( File.Exists(file) ) {
				foreach( string line in File.ReadAllLines(file) ) {
					string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if( parts.Length == 2 && !parts[0].StartsWith("#") )
						lines.Add(parts);
				}
			}
			map = lines;
			mapFolder = folder;
		}
		foreach( string[] entry in map ) {
			if( url.StartsWith(entry[0], StringComparison.OrdinalIgnoreCase) )
				return entry[1] + url.Substring(entry[0].Length);
		}
		return url;
	}

	// A socket address is mapped as "tcp://host:port".
	public static DnsEndPoint MapHost(string host, int port) {
		Uri to = new Uri(Map("tcp://" + host + ":" + port));
		return new DnsEndPoint(to.Host, to.Port);
	}
}
