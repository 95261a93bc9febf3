/*
 * Parses key=value lines into a dictionary and looks keys up through the indexer.
 */
using System.Collections.Generic;

namespace PatcherSpace
{
	///更新程序的文本表：每行一条 "key=value"
	public class StringTable
	{
		Dictionary<string, string> _strings = new Dictionary<string, string>();

		public void LoadText( string text )
		{
			foreach( var line in text.Split( '\n' ) )
			{
				int sep = line.IndexOf( '=' );
				// sep > 0 skips lines without '=' and lines that start with one. A repeated key
				// keeps its last value, and "a = b=c" stores b=c under a.
				if( sep > 0 )
					_strings[ line.Substring( 0, sep ).Trim() ] = line.Substring( sep + 1 ).Trim();
			}
		}

		///没有的键返回null
		public string this[ string key ]
		{
			get
			{
				string value;
				_strings.TryGetValue( key, out value );
				return value;
			}
		}
	}
}
