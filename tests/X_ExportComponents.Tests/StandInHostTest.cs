using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.StandIn;
using Xunit;

// The tests share the host's static registries (PublicInterface), so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Braveren.NGStudio.EditorComponents.Export.Tests
{
	/// <summary>
	/// Base of the tests: publishes the stand-in host services for one test, answers its messages
	/// (recorded in Messages) and gives it a temporary folder.
	/// </summary>
	public abstract class StandInHostTest : IDisposable
	{
		protected readonly List<string> Messages = new List<string>();
		/// <summary>
		/// A fresh folder per test, removed in Dispose.
		/// </summary>
		protected readonly string TempFolder = Path.Combine(Path.GetTempPath(), "ExportTests", Guid.NewGuid().ToString("N"));

		protected StandInHostTest()
		{
			Directory.CreateDirectory(TempFolder);
			StandInHost.PublishServices();
			// The handler reads AnswerToMessages when a message comes, so a test may change it
			// after construction; Messages is locked because messages can come from other threads.
			StandInHost.ErrorHandler.Answer = text => { lock (Messages) Messages.Add(text); return AnswerToMessages; };
		}

		/// <summary>What the user answers to a message.</summary>
		protected ErrorModalResponse AnswerToMessages = ErrorModalResponse.OK;

		/// <summary>Waits up to 10 s for the condition; fails when it is still false.</summary>
		protected static void WaitUntil(Func<bool> condition)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < end)
				Thread.Sleep(5);
			// Checked once more after the deadline, so a condition that turns true at the last
			// moment still passes.
			Assert.True(condition(), "timed out");
		}

		public virtual void Dispose()
		{
			StandInHost.RevokeServices();
			Directory.Delete(TempFolder, true);
		}
	}
}
