/*
 * Parses a CSV text asset loaded through Unity Resources into a list of records, each a list of
 * field strings. The delimiter is the first character outside quotes that is not a letter, digit,
 * quote or underscore. On any exception it logs the error and returns null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public static class CSV
{
	private const int DEFAULT_BUFFSIZE = 256;
	static public List<List<string>> Read(string filepath)
	{
		try
		{
			List<List<string>> csvData = new List<List<string>>();
			TextAsset csvFile = Resources.Load<TextAsset>(filepath);
			using (StreamReader reader = new StreamReader(new MemoryStream(csvFile.bytes)))
			{
				StringBuilder strbuf = new StringBuilder(DEFAULT_BUFFSIZE);
				// 0x07 means no delimiter has been found yet; once another character is picked, it
				// stays for the rest of the file.
				char delimiter = (char)0x07;
				bool isToken = false;
				List<string> record = new List<string>();
				while (reader.EndOfStream == false)
				{
					string text = reader.ReadLine();
					for (int i = 0; i < text.Length; ++i)
					{
						char c = text[i];
						if (isToken == false)
						{
							if (delimiter == 0x07 &&
								char.IsLetterOrDigit(c) == false &&
								c != '"' && c != '_')
							{
								delimiter = c;
								RiDebug.Log("delimiter: " + c);
							}
							if (c == '"')
							{
								isToken = true;
							}
							else if (c == delimiter)
							{
								record.Add(strbuf.ToString());
								strbuf = new StringBuilder(DEFAULT_BUFFSIZE);
							}
							else
							{
								strbuf.Append(c);
							}
						}
						else
						{
							if (c == '"')
							{
								// Inside quotes, a doubled quote becomes one literal quote, so
								// "a""b" reads as a"b.
								if (i + 1 < text.Length &&
									text[i + 1] == '"')
								{
									strbuf.Append('"');
									++i;
								}
								else
								{
									isToken = false;
								}
							}
							else
							{
								strbuf.Append(c);
							}
						}
					}
					// A quote still open at the end of a line means the field carries over to the
					// next line, so a newline is kept and the record stays open.
					if (isToken == true)
					{
						strbuf.Append('\n');
					}
					else
					{
						// A line that ends outside quotes closes the last field, so an empty line
						// gives a record with one empty string.
						record.Add(strbuf.ToString());
						strbuf = new StringBuilder(DEFAULT_BUFFSIZE);
						csvData.Add(record);
						record = new List<string>();
					}
				}
			}
			return csvData;
		}
		catch (Exception e)
		{
			RiDebug.LogError("Unable to read csv [" + filepath +"]. Exception: [" + e + "]");
			return null;
		}
	}
}
