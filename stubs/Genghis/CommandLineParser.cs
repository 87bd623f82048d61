// Stand-in for the Genghis command-line parser, which no package registry serves: a small
// working replacement holding only the members that CommandLineHandler and Program use.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Genghis
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class NoUsageAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class ValueUsageAttribute : Attribute
	{
		public ValueUsageAttribute(string description) { Description = description; }
		public string Description;
		public bool Optional = true;
		public string Name;
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class FlagUsageAttribute : Attribute
	{
		public FlagUsageAttribute(string description) { Description = description; }
		public string Description;
		public bool IgnoreCase = true;
	}

	public class UsageException : Exception
	{
		public UsageException(string argument, string message) : base(argument + ": " + message)
		{
		}
	}

	public class CommandLineParser
	{
		// One switch: the member it sets and what its attribute says of it.
		class Switch
		{
			public MemberInfo Member;
			public string Name;
			public string Description;
			public bool Optional;
			public bool IgnoreCase;
			public bool IsFlag;
		}

		/// Parses the arguments into the switches; on an error prints it with the usage and returns false.
		public bool ParseAndContinue(string[] args)
		{
			List<Switch> switches = GetSwitches();
			try
			{
				HashSet<Switch> given = new HashSet<Switch>();
				for(int index = 0; index < args.Length; index++)
				{
					string arg = args[index];
					if(arg.Length < 2 || (arg[0] != '-' && arg[0] != '/'))
						throw new UsageException(arg, "unknown argument");
					string name = arg.Substring(1);
					string value = null;
					int colon = name.IndexOf(':');
					if(colon >= 0)
					{
						value = name.Substring(colon + 1);
						name = name.Substring(0, colon);
					}
					Switch found = switches.Find(s => string.Equals(s.Name, name,
						s.IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
					if(found == null)
						throw new UsageException(arg, "unknown switch");
					if(found.IsFlag)
						SetValue(found.Member, true);
					else
					{
						if(value == null)
						{
							if(index + 1 >= args.Length)
								throw new UsageException(arg, "value missing");
							value = args[++index];
						}
						SetValue(found.Member, value);
					}
					given.Add(found);
				}
				foreach(Switch required in switches)
				{
					if(!required.Optional && !given.Contains(required))
						throw new UsageException("-" + required.Name, "required switch missing");
				}
				return true;
			}
			catch(Exception e)
			{
				if(e is TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				Console.WriteLine("Error: {0}\n", e.Message);
				Console.WriteLine("Usage: {0} [switches]", Assembly.GetEntryAssembly().GetName().Name);
				foreach(Switch s in switches)
				{
					Console.WriteLine("  {0,-14}{1}{2}", "-" + s.Name + (s.IsFlag ? "" : " <value>"),
						s.Description, s.Optional ? " (optional)" : "");
				}
				return false;
			}
		}

		List<Switch> GetSwitches()
		{
			List<Switch> switches = new List<Switch>();
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach(MemberInfo member in GetType().GetMembers(flags))
			{
				if(member.IsDefined(typeof(NoUsageAttribute), true))
					continue;
				ValueUsageAttribute valueUsage = member.GetCustomAttribute<ValueUsageAttribute>(true);
				FlagUsageAttribute flagUsage = member.GetCustomAttribute<FlagUsageAttribute>(true);
				if(valueUsage != null)
					switches.Add(new Switch { Member = member, Name = valueUsage.Name ?? member.Name,
						Description = valueUsage.Description, Optional = valueUsage.Optional, IgnoreCase = true });
				else if(flagUsage != null)
					switches.Add(new Switch { Member = member, Name = member.Name,
						Description = flagUsage.Description, Optional = true, IgnoreCase = flagUsage.IgnoreCase, IsFlag = true });
			}
			return switches;
		}

		void SetValue(MemberInfo member, object value)
		{
			if(member is PropertyInfo property)
				property.SetValue(this, value);
			else
				((FieldInfo)member).SetValue(this, value);
		}
	}
}
