/*
 * Defines the tool's command-line switches for the Genghis parser, which fills the public members
 * from the arguments. The property setters check each value as it is assigned, so a missing input
 * file or an unknown language fails during parsing with a UsageException.
 */
using System;
using System.IO;
using Genghis;

namespace CalleFen.Tools.ConstGenerator
{
	class CommandLineHandler : CommandLineParser
	{
		[NoUsage]
		private string _input = "";
		[ValueUsage("Location of input xml file.", Optional = false, Name="i")]
        public string input
		{
			get { return _input; }
			set 
			{
				FileInfo inputFile = new FileInfo(value);
				if(!inputFile.Exists)
					throw new UsageException("input", value + " not found");
				_input = value;
			}
		}
		[ValueUsage("Location of output file.", Optional = true, Name="o")]
		public string output = "";
		[NoUsage]
		private string _language = "CS";
		[ValueUsage("Language VB = Visual Basic.NET, CS = C#", Name="l")]
        public string language
		{
			get { return _language;	}
			set 
			{ 
				// The value is compared and stored in uppercase, so "vb" is accepted and kept as
				// "VB", which Program later uses as the output file extension.
				if(value.ToUpper() != "VB" && value.ToUpper() != "CS")
					throw new UsageException("language", "Language must be either VB (Visual Basic.NET)");
				_language = value.ToUpper(); 
			}
		}
	
		[ValueUsage("Namespace in that code will be generated.", Optional = true, Name="n")]
		public string @namespace = "";

		[FlagUsage("Turn on debugging info", IgnoreCase = false)]
		public bool debug = false;
	}
}
