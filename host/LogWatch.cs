// Tees the program's standard output, so the input script can wait for a log line and the host can count exceptions.
using System;
using System.IO;
using System.Text;

namespace Host
{
	public class LogWatch : TextWriter
	{
		private readonly TextWriter mOut;
		private readonly StringBuilder mLine = new StringBuilder();
		public int Exceptions { get; private set; }
		public string LastMatch { get; private set; }
		public Func<string, bool> Waiting;

		private LogWatch(TextWriter output) { mOut = output; }

		public static LogWatch Install()
		{
			LogWatch watch = new LogWatch(Console.Out);
			Console.SetOut(watch);
			return watch;
		}

		public override Encoding Encoding { get { return mOut.Encoding; } }

		public override void Write(char value)
		{
			mOut.Write(value);
			if (value != '\n') { mLine.Append(value); return; }
			string line = mLine.ToString();
			mLine.Clear();
			if (line.StartsWith("[Exception]")) Exceptions++;
			if (Waiting != null && Waiting(line)) { LastMatch = line; Waiting = null; }
		}

		public override void Flush() { mOut.Flush(); }
	}
}
