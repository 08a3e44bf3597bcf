/*
 * Counts game events toward the achievements set in the inspector and saves their progress. Init
 * first binds a handler for each event tag, then loads each achievement's saved count through the
 * game manager's SavingManager. Each handler builds a tag string and passes it to
 * HandleAchievement. HandleAchievement advances every matching achievement that is still locked,
 * saves it, and on reaching the target dispatches AchievementUnlocked and reports to Unity
 * Analytics.
 */
using UnityEngine;
using UnityEngine.Analytics;


public class AchievementManager : MonoBehaviour
{
	[SerializeField] private Achievement[] m_achievements;

	private SavingManager m_savingManager;
	public void Init()
	{
		RegisterToUnibusEvents();
		
		m_savingManager = GameManager.Instance.SavingManager;
		for (int i = 0; i < m_achievements.Length; i++)
		{
			m_achievements[i].CurrentCount = m_savingManager.Load(m_achievements[i]);
		}
	}

	/// <summary>
	/// The accessory is passed only for accessory unlocks. When one is present at unlock time, its
	/// icon replaces the notification icon and its name is appended to the notification text.
	/// Several achievements may share one tag, and each of them advances.
	/// </summary>
	private void HandleAchievement(string eventTag, Accessory accessory = null)
	{
		foreach (Achievement achievement in m_achievements)
		{
			if (achievement.EventTag == eventTag && !achievement.IsUnlocked)
			{
				achievement.IncreaseCurrentCount();
				if (achievement.CurrentCount == achievement.UnlockCount)
				{
					if (accessory !=null)
					{
						achievement.NotificationData.Icon = accessory.Icon;
						achievement.NotificationData.Text += accessory.Name;
					}
					UnibusEvent.Unibus.Dispatch("AchievementUnlocked", achievement);

					AnalyticsEvent.AchievementUnlocked(achievement.EventTag);
				}
					
				m_savingManager.Save(achievement);
			}
		}
	}

	private void RegisterToUnibusEvents()
	{
		// Some tags get a suffix joined onto a fixed prefix. A "FoodEaten" event for subcategory X
		// matches an achievement tagged "FoodEatenX".
		this.BindUntilDestroy<Accessory>("AccessoryUnlock", (Accessory accessory) =>
		{
			HandleAchievement("AccessoryUnlock" + accessory.Name, accessory);
		});

		this.BindUntilDestroy<Interactible>("FoodEaten", (Interactible food) =>
		{
			HandleAchievement("FoodEaten" + food.Info.SubCategory);
		});
		
		this.BindUntilDestroy<Interactible>("ObjectUsed", (Interactible usedObject) =>
		{
			HandleAchievement("ObjectUsed" + usedObject.Info.SubCategory);
		});

		this.BindUntilDestroy("HumanKilled", () => 
		{
			HandleAchievement("HumanKilled");
		});
		
		this.BindUntilDestroy("HumanPood", () => 
		{
			HandleAchievement("HumanPood");
		});
		
		this.BindUntilDestroy("VehicleDestroyed", () => 
		{
			HandleAchievement("VehicleDestroyed");
		});

		this.BindUntilDestroy("ThousandCoins", () => 
		{
			HandleAchievement("ThousandCoins");
		});

		this.BindUntilDestroy("FullStomach", () => 
		{
			HandleAchievement("FullStomach");
		});

		this.BindUntilDestroy("HumanDancing", () => 
		{
		    HandleAchievement("HumanDancing");
		});
	}
}
