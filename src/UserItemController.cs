using System;

/// <summary>
/// The player's hearts. Below the slot count one heart comes back every HeartCooldown seconds
/// (PPLSDKConfig), counted in real time, so hearts refill while the game is closed too; gifts and
/// purchases may go above the slot count, and then nothing refills. Every change is saved.
/// </summary>
public class UserItemController
{
	private UserItemData data;
	private Action<UserItemData> save;

	// Set when a level was just won, so the map plays the way to the next node.
	public bool IsJustPassLevel { get; set; }

	public UserItemController(UserItemData data, Action<UserItemData> save)
	{
		this.data = data;
		this.save = save;
		refill();
	}

	public int Hearts
	{
		get
		{
			refill();
			return data.Hearts;
		}
	}

	/// <summary>
	/// The extra slots of the PlusMaxHeart booster, once owned; else the usual slots.
	/// </summary>
	public int GetHeartSlotCount()
	{
		string plusMaxHeart = BoosterData.PermanentBoosterDict[BoosterTypeDef.PlusMaxHeart];
		UserProgressController progress = UserProgressHandler.GetInstance().Controller;
		if (progress != null && Array.IndexOf(progress.GetPermanentBoosters(), plusMaxHeart) >= 0)
		{
			return PPLSDKConfig.inst.ExtraHeartSlot;
		}
		return GameConfig.inst.HeartSlot;
	}

	public bool IsHeartFull()
	{
		return Hearts >= GetHeartSlotCount();
	}

	/// <summary>
	/// Zero when the hearts are full.
	/// </summary>
	public TimeSpan GetTimeToNextHeartFulfilment()
	{
		if (IsHeartFull())
		{
			return TimeSpan.Zero;
		}
		DateTime nextHeart = new DateTime(data.RefillStartTicks, DateTimeKind.Utc).AddSeconds(PPLSDKConfig.inst.HeartCooldown);
		return nextHeart - DateTime.UtcNow;
	}

	public void AddHeart(uint count)
	{
		refill();
		data.Hearts += (int)count;
		save(data);
	}

	/// <summary>
	/// False, using none, when there are fewer hearts than asked for. Spending from full starts
	/// the refill clock.
	/// </summary>
	public bool UseHeart(uint count)
	{
		refill();
		if (data.Hearts < count)
		{
			return false;
		}
		if (data.Hearts >= GetHeartSlotCount())
		{
			data.RefillStartTicks = DateTime.UtcNow.Ticks;
		}
		data.Hearts -= (int)count;
		save(data);
		return true;
	}

	/// <summary>
	/// Adds the hearts earned since the refill clock started, up to the slot count, and moves the
	/// clock on by the time they took.
	/// </summary>
	private void refill()
	{
		int slots = GetHeartSlotCount();
		if (data.Hearts >= slots)
		{
			return;
		}
		long cooldownTicks = TimeSpan.FromSeconds(Math.Max(1, PPLSDKConfig.inst.HeartCooldown)).Ticks;
		long now = DateTime.UtcNow.Ticks;
		long earned = (now - data.RefillStartTicks) / cooldownTicks;
		if (earned <= 0)
		{
			return;
		}
		if (data.Hearts + earned >= slots)
		{
			data.Hearts = slots;
			data.RefillStartTicks = now;
		}
		else
		{
			data.Hearts += (int)earned;
			data.RefillStartTicks += earned * cooldownTicks;
		}
		save(data);
	}
}
