using System;
using System.Collections.Generic;
using System.Globalization;
using NorneRel;
using NorneRel.Data;
using NorneRel.Utilities.Mono;
using StubServer;
using UnityEngine;
using Xunit;

// The data framework (DataCenter, SyncController, DataStorage) against the file store and the server stand-in.
public class DataFrameworkTests : ServerTestBase
{
	public class Progress
	{
		public int Level;
		public string Name;
		public List<string> Tags;
		public List<float> Speeds;
		public string[] Colours;
	}

	class ProgressModel : DataModelAbstract<Progress>
	{
		public override void GenerateDefaultData()
		{
			Data = new Progress();
		}
	}

	class ProgressModule : DataModuleAbstract<Progress>
	{
		public ProgressModule(IDataCenter dataCenter, SyncMode mode) : base(dataCenter, new ProgressModel(), null, mode)
		{
		}

		/// <summary>
		/// The module's ID names its file, p1/Progress.json, and prefixes its fields in the
		/// key-value store, as Progress-Level, as the tests read them.
		/// </summary>
		public override string GetID()
		{
			return "Progress";
		}
	}

	// One device: a data center for one account, with its module.
	class Device
	{
		public DataCenter Center = new DataCenter();
		public ProgressModule Module;
		/// <summary>
		/// Null until the pull or push reports, then whether it succeeded, so RunUntil can wait for
		/// either outcome.
		/// </summary>
		public bool? Pulled;
		public bool? Pushed;
		// Requests started and not yet stopped.
		public int Busy;

		public Device(string account, SyncMode mode, bool online)
		{
			BackendHandler backend = new BackendHandler();
			// The account is Init's last argument, so devices made with the same account reach the
			// same server record.
			backend.Init(new GameObject("engine " + account).AddComponent<MonoUtility>(), "game", "token", "1.0", account);
			// Busy goes up on each request started and down on each stopped; the stale-revision
			// test checks it is back to 0 after a refused push.
			backend.RequestStarted += (url, method) => { Busy++; };
			backend.RequestStopped += (url, method) => { Busy--; };
			Center.Initialize().WithSyncController(new SyncController(new DataStorage(account), backend));
			Center.OnPullFinishEvent += success => { Pulled = success; };
			Center.OnPushFinishEvent += success => { Pushed = success; };
			Module = new ProgressModule(Center, mode);
			// With online false no pull is waited for, and the module keeps what was loaded from
			// the file.
			Center.ProcessInit(online);
			if (online)
			{
				RunUntil(() => Pulled.HasValue);
				Assert.True(Pulled.Value);
			}
		}

		public bool Push()
		{
			// Cleared first, so the wait sees this push's result and not an earlier one.
			Pushed = null;
			Center.Push();
			RunUntil(() => Pushed.HasValue);
			return Pushed.Value;
		}
	}

	public DataFrameworkTests() : base(true)
	{
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ModuleSavedToFileLoadsBack(bool debugBuild)
	{
		// The base constructor reset with debug on; resetting with the theory's flag decides
		// whether the save is ciphered.
		Engine.Reset(dataPath, debugBuild);
		Device device = new Device("p1", SyncMode.OFFLINE, false);
		device.Module.Data.Level = 12;
		device.Module.Data.Name = "Ann";
		device.Module.Save();

		string stored = FileManager.LoadUserFile("p1/Progress.json");
		if (debugBuild)
		{
			Assert.Contains("\"Level\":12", stored);
		}
		else
		{
			// A release build keeps the save ciphered with the storage key.
			Assert.DoesNotContain("Ann", stored);
			Assert.Contains("\"Name\":\"Ann\"", StringCipher.Decrypt(stored, "<cipher-key>", false));
		}

		Device again = new Device("p1", SyncMode.OFFLINE, false);
		Assert.Equal(12, again.Module.Data.Level);
		Assert.Equal("Ann", again.Module.Data.Name);
	}

	[Fact]
	public void ModulePushedThroughKeyValueStoreIsPulledByAnotherDevice()
	{
		Device phone = new Device("p1", SyncMode.ONLINE, true);
		// A new account starts at revision 0, and each accepted push adds one: 0 to 1 here, and 1,
		// 2, 3 in the stale-revision test.
		Assert.Equal(0, phone.Center.GetRevision());
		phone.Module.Data.Level = 7;
		phone.Module.Save();
		Assert.Equal("7", phone.Center.GetValue("Progress-Level"));
		Assert.True(phone.Push());
		Assert.Equal(1, phone.Center.GetRevision());
		Assert.Empty(phone.Center.GetPendingOperations());

		Device tablet = new Device("p1", SyncMode.ONLINE, true);
		Assert.Equal(1, tablet.Center.GetRevision());
		Assert.Equal(7, tablet.Module.Data.Level);

		// The key-value store is cached in a file too: offline, the next start finds it there.
		Device offline = new Device("p1", SyncMode.ONLINE, false);
		Assert.Equal(1, offline.Center.GetRevision());
		Assert.Equal(7, offline.Module.Data.Level);
	}

	[Fact]
	public void ListsAndArraysOfStringsWithCommasAndOfFloatsUnderADecimalCommaArePulledWhole()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Under de-DE 1.5 formats as "1,5", the same comma that "red, blue" holds, yet the tablet
		// must still get two floats and the strings whole.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			Device phone = new Device("p1", SyncMode.ONLINE, true);
			phone.Module.Data.Tags = new List<string> { "red, blue", "green" };
			phone.Module.Data.Speeds = new List<float> { 1.5f, 2f };
			phone.Module.Data.Colours = new[] { "red, blue" };
			phone.Module.Save();
			Assert.True(phone.Push());

			Device tablet = new Device("p1", SyncMode.ONLINE, true);
			Assert.Equal(new List<string> { "red, blue", "green" }, tablet.Module.Data.Tags);
			Assert.Equal(new List<float> { 1.5f, 2f }, tablet.Module.Data.Speeds);
			Assert.Equal(new[] { "red, blue" }, tablet.Module.Data.Colours);
		}
		finally
		{
			// Restored in finally, as the culture is process-wide and the tests that follow run in
			// the same process.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void StaleRevisionIsRefusedThenMergedAndPushedAgain()
	{
		Device phone = new Device("p1", SyncMode.ONLINE, true);
		phone.Module.Data.Level = 1;
		phone.Module.Save();
		Assert.True(phone.Push());
		Device tablet = new Device("p1", SyncMode.ONLINE, true);

		phone.Module.Data.Level = 5;
		phone.Module.Save();
		Assert.True(phone.Push());

		// The tablet still holds revision 1: the server refuses and sends its data, which is merged.
		tablet.Module.Data.Name = "Tab";
		tablet.Module.Save();
		// The refused push reports false, yet the tablet ends on revision 2 with the phone's Level
		// 5 and its own Name kept.
		Assert.False(tablet.Push());
		Assert.Equal(0, tablet.Busy);
		Assert.Equal(2, tablet.Center.GetRevision());
		Assert.Equal(5, tablet.Module.Data.Level);
		Assert.Equal("Tab", tablet.Module.Data.Name);

		// The merged data now pushes on revision 2, giving the 3 that the laptop pulls.
		Assert.True(tablet.Push());
		Device laptop = new Device("p1", SyncMode.ONLINE, true);
		Assert.Equal(3, laptop.Center.GetRevision());
		Assert.Equal(5, laptop.Module.Data.Level);
		Assert.Equal("Tab", laptop.Module.Data.Name);
	}
}
