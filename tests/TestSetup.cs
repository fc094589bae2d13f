using System;
using System.IO;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbezo.Tests
{
	/// <summary>Points the stand-in's data folder at a fresh temporary folder before anything reads it.</summary>
	public static class TestSetup
	{
		public static readonly string DataFolder;

		static TestSetup()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "valbezo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("VALBEZO_DATA", DataFolder);
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			// touching the static constructor sets the variable first
			Directory.Exists(DataFolder);
		}
	}
}
