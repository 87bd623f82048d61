/*
 * Runs the generator from start to finish: it parses the switches, reads the XML input and
 * generates code in the chosen language. It then writes that code to a file or prints the
 * generator's error report, and any failure sets exit code 1.
 */
using System;
using System.IO;

namespace CalleFen.Tools.ConstGenerator
{
	class Program
	{
        [STAThread]
		static void Main(string[] args)
		{
			// Created before the try so the catch block can still read the debug flag.
			CommandLineHandler commandLine = new CommandLineHandler();
            
			try
			{
				if(!commandLine.ParseAndContinue(args))
				{
					Environment.ExitCode = 1;
					return;
				}
				string xml = File.ReadAllText(commandLine.input);
				ConstGenerator generator = new ConstGenerator(commandLine.language, commandLine.@namespace);

				bool parseErr = false;
				string parseErrMes = "";
				string code = generator.GenerateCodeFromXml(xml, out parseErr, out parseErrMes);
				if(parseErr)
				{
					Console.WriteLine("Failed to generate collections, due to an error: {0}\n\n", parseErrMes);
					// отображаем конкретную и завершаем
					Console.WriteLine("Complete error info:\n\n");
					code  = code.Replace(Environment.NewLine, "\n");
					string[] codeLines = code.Split("\n".ToCharArray());
					for(int lineIndex = 0; lineIndex < codeLines.Length; lineIndex++)
					{
						// Each marker line is printed together with the line after it, and the
						// increment then skips that following line.
						if(codeLines[lineIndex].IndexOf("***INTERNAL ERROR***") > -1)
						{
							Console.WriteLine(codeLines[lineIndex]);
							lineIndex++;
							Console.WriteLine(" - " + codeLines[lineIndex]);
						}
					}
					Environment.ExitCode = 1;
				}
				else
				{
					string output = commandLine.output.Trim();
					if(output.Length == 0)
						output = Path.ChangeExtension(commandLine.input, commandLine.language);

					using(StreamWriter codeWriter = new StreamWriter(output))
					{
						codeWriter.Write(code);
					}
					Console.WriteLine("Done.");
				}
			}
			catch(Exception e)
			{
				if(!commandLine.debug)
				{
					Console.WriteLine("Unexpected error!\n\n{0}\n\nUse the debug switch to see stacktrace", e.Message);
				}
				else
				{
					Console.WriteLine("Unexpected error!\n\n{0}", e.ToString());
				}
				Console.WriteLine("Exiting ...");
				Environment.ExitCode = 1;
			}
		}
	}
}
