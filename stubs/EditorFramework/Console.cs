// Stand-in for the route editor's API (EditorFramework): the editor's output console, written to
// standard output, and the editor's cancel request (Ctrl+C here).
namespace EditorFramework
{
	public static class Console
	{
		/// <summary>Seconds the editor keeps its console open after the plug-in ends; a terminal keeps it anyway.</summary>
		public static int LeaveVisible { get; set; }

		public static void WriteLine()
		{
			System.Console.WriteLine();
		}

		public static void WriteLine(string text)
		{
			System.Console.WriteLine(text);
		}

		public static void WriteLine(string format, params object[] args)
		{
			System.Console.WriteLine(format, args);
		}

		public static void Write(string format, params object[] args)
		{
			System.Console.Write(format, args);
		}

		/// <summary>Blanks the line that Write left open.</summary>
		public static void ClearLine()
		{
			System.Console.Write("\r{0}\r", new string(' ', 79));
		}

		/// <summary>Colour of the following text as 0xRRGGBB; 0 is the default colour.</summary>
		public static void SetColor(int rgb)
		{
			if (System.Console.IsOutputRedirected)
				return;
			if (rgb == 0)
				System.Console.Write("\x1b[0m");
			else
				System.Console.Write("\x1b[38;2;{0};{1};{2}m", (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
		}
	}

	public static class Controller
	{
		public static bool CancelRequested { get; internal set; }
	}
}
