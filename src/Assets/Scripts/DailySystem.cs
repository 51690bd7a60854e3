/*
 * Runs the three daily quest slots. LoadPrefs registers saved prefs for the slot choices, the
 * cycle start time and each quest's progress, then picks quests and checks the cycle. A cycle
 * begins at local midnight or noon, and when the current boundary is later than the saved start
 * time, quests are re-rolled and counters reset. quests[i] holds the chosen index into
 * questLevels[i], or -5, which maps to questLevels[2][2], and currentQuests caches the matching
 * DailyMeta. QuestEvent adds progress to matching current quests and queues UI notifications.
 */
using UnityEngine;
using System;

public class DailySystem : ScriptableObject
{
	static public DailySystem instance = null;

	/// <summary>
	/// This static state is shared by every method and filled by LoadPrefs, so LoadPrefs has to run
	/// first.
	/// </summary>
	[HideInInspector]public static DailyMeta[] currentQuests;
	[HideInInspector]public static DailyMeta[][] questLevels;
	[HideInInspector]public static PrefInt[] quests;
	
	public DailyMeta[] questsLevel1;
	public DailyMeta[] questsLevel2;
	public DailyMeta[] questsLevel3;

	[HideInInspector]public RewardMeta[] rewardsLevel1;
	public RewardMeta[] rewardsLevel2;
	public RewardMeta[] rewardsLevel3;
	public RewardMeta[] finalRewards;
	
	public static PrefLong startTime;

	private static long auxStartTime;

	public static PrefBool resetDone;
	public static PrefInt hardResetTimes;
	public static PrefInt baseHardLvl;

	PrefParent dailiesPref;

	public static PrefBool isFinalRewardReceived;

	public void LoadPrefs()
	{
		instance = this;
		dailiesPref = new PrefParent("daily", true);
		SaveCentral.AddPref(dailiesPref);
		quests = new PrefInt[3];
		for(int i = 0; i < 3; i++)
		{
			quests[i] = new PrefInt("quest" + i, Pref.MergeType.UploadChanges, -1);
			dailiesPref.Register(quests[i]);
		}
		startTime = new PrefLong("startTime", Pref.MergeType.UploadChanges, -1);
		resetDone = new PrefBool("resetDone", Pref.MergeType.UploadChanges, false);
		hardResetTimes = new PrefInt("hardResetTimes", Pref.MergeType.UploadChanges, -1);
		baseHardLvl = new PrefInt("baseHardLvl", Pref.MergeType.UploadChanges, 0);
		isFinalRewardReceived = new PrefBool("finalRewardReceived", Pref.MergeType.UploadChanges, false);
		dailiesPref.Register(startTime);
		dailiesPref.Register(resetDone);
		dailiesPref.Register(hardResetTimes);
		dailiesPref.Register(baseHardLvl);
		dailiesPref.Register(isFinalRewardReceived);
		// This must come before the loop below, which walks the questLevels built here.
		FillControlArrays();
		PrefParent questProgress = new PrefParent("questProgress");
		SaveCentral.AddPref(questProgress);
		for(int i = 0; i < questLevels.Length; i++)
		{
			for(int j = 0; j < questLevels[i].Length; j++)
			{
				// Each quest asset gets its own saved state and quantity, keyed by level and
				// position, for example quest_1_2.
				questLevels[i][j].state = new PrefInt("quest_" + i + "_" + j, Pref.MergeType.UploadChanges, -1);
				questProgress.Register(questLevels[i][j].state);
				questLevels[i][j].currentQuantity = new PrefInt("current_quantity_" + i + "_" + j, Pref.MergeType.UploadChanges, 0);
				questProgress.Register(questLevels[i][j].currentQuantity);
			}
		}
		// A negative first slot means no quests were chosen yet, so they are picked before
		// ReloadCurrentQuests indexes with these values.
		if(quests[0].content < 0)
		{
			SetNewQuests();
		}
		ReloadCurrentQuests();
		// With no stored start time, fresh quests are picked, the counters reset and the current
		// level recorded as the base.
		if(startTime.content < 0)
		{
			SetNewQuests();
			resetDone.SetValue(false);
			hardResetTimes.SetValue(0);
			baseHardLvl.SetValue(GeneralStats.GetCurrentLevel().index);
		}
		// Compares against the current half-day boundary and stores it if it is newer.
		SetNewStartTimeAndCheckIfMustUpdateQuests();
	}

	public void ApplyRewardQuest(int _index)
	{
		// Indexes 0 to 2 pick the reward list for that quest level and apply one random entry.
		// Integer Random.Range excludes its upper bound, so every entry can be drawn. Other
		// indexes do nothing.
		switch(_index)
		{
			case 0:
			{
				rewardsLevel1[UnityEngine.Random.Range(0, rewardsLevel1.Length)].Apply();
			}
				break;
			case 1:
			{
				rewardsLevel2[UnityEngine.Random.Range(0, rewardsLevel2.Length)].Apply();
			}
				break;
			case 2:
			{
				rewardsLevel3[UnityEngine.Random.Range(0, rewardsLevel3.Length)].Apply();
			}
				break;
		}
	}
	
	void FillControlArrays()
	{
		// Groups the three inspector arrays so that slot i draws from questLevels[i]. Each reward
		// is given its position and level, with 99 for final rewards.
		questLevels = new DailyMeta[][]{questsLevel1, questsLevel2, questsLevel3};
		currentQuests = new DailyMeta[3];
		for(int i = 0; i < rewardsLevel1.Length; i++)
		{
			rewardsLevel1[i].Initialize(i, 0);
		}	
		for(int i = 0; i < rewardsLevel2.Length; i++)
		{
			rewardsLevel2[i].Initialize(i, 1);
		}	
		for(int i = 0; i < rewardsLevel3.Length; i++)
		{
			rewardsLevel3[i].Initialize(i, 2);
		}
		for(int i = 0; i < finalRewards.Length; i++)
		{
			finalRewards[i].Initialize(i, 99);
		}
	}

	public static void SetNewStartTimeAndCheckIfMustUpdateQuests()
	{
		// The boundary is today at 00:00 before noon and today at 12:00 from noon on. At 15:30,
		// for example, it is today's noon.
		if(DateTime.Now.Hour >= 12)
		{
			auxStartTime = StartTimeInSeconds(12);			
		}
		else
		{
			auxStartTime = StartTimeInSeconds(0);
		}
		
		// Only a later boundary starts a new cycle, so repeated calls within the same half-day
		// change nothing.
		if(auxStartTime > startTime.content)
		{
			GeneralStats.newCycleBottlesFished.SetValue(0);
			SetNewQuests();
			startTime.SetValue(auxStartTime);	
			hardResetTimes.SetValue(0);
			resetDone.SetValue(false);
			baseHardLvl.SetValue(GeneralStats.GetCurrentLevel().index);
		}
	}
	
	public static long StartTimeInSeconds(int hours)
	{
		// Builds today's date at the given local hour, converts it to UTC and returns whole
		// seconds since the Unix epoch.
		DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan timeSpan = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, hours, 0, 0, DateTimeKind.Local).ToUniversalTime() - epoch;;				
		return (long)timeSpan.TotalSeconds;		
	}

	public static void ReloadCurrentQuests()
	{
		for(int i = 0; i < 3; i++)
		{
			// -5 selects questLevels[2][2] instead of an entry of the slot's own level. Any other
			// value must be a valid index into questLevels[i].
			currentQuests[i] = quests[i].content != -5 ? questLevels[i][quests[i].content] : questLevels[2][2];
		}
	}
	
	public static void SetNewQuests()
	{
		if(QuestsBoard.instance != null)
		{
			QuestsBoard.instance.gelatina.StartAnim();
		}
		// During the tutorial (phase 0 up to EndPhase) the slots get a fixed set: level-1 quest 0,
		// the -5 entry and level-3 quest 3.
		if(GeneralStats.tutorialPhase.content <= TutorialList.TutorialPhase.EndPhase && GeneralStats.tutorialPhase.content >= 0)
		{
			// If quests[1] is already -5, this set is in place, so further calls keep its
			// progress.
			if(quests[1].content != -5)
			{
				for(int i = 0; i < 3; i++)
				{
					switch(i)
					{
						case 0:
							quests[i].SetValue(0);
							break;
						case 1:
							quests[i].SetValue(-5);
							break;
						case 2:
							quests[i].SetValue(3);
							break;
					}
					
					currentQuests[i] = quests[i].content != -5 ? questLevels[i][quests[i].content] : questLevels[2][2];
					
					currentQuests[i].currentQuantity.SetValue(0);
					
					currentQuests[i].state.SetValue(-1);
					
					currentQuests[i].progress = 0;
					
					// For the -5 entry the index is 2, its position in questLevels[2].
					currentQuests[i].index = quests[i].content != -5 ? quests[i].content : 2;
					
					currentQuests[i].id = i;
					
					currentQuests[i].targetQuantity = quests[i].content != -5 ? questLevels[i][quests[i].content].targetQuantity : questLevels[2][2].targetQuantity;
				}
				isFinalRewardReceived.SetValue(false);
			}
		}
		else
		{
			for(int i = 0; i < 3; i++)
			{
				bool firstReset = false;
				if(GeneralStats.tutorialPhase.content > TutorialList.TutorialPhase.EndPhase || GeneralStats.tutorialPhase.content < 0)
				{
					// The first reset after the tutorial sets quest 1 in every slot, and does so
					// only once, guarded by firstQuestsReset.
					if(!GeneralStats.firstQuestsReset.content)
					{
						switch(i)
						{
							case 0:
								quests[i].SetValue(1);
								break;
							case 1:
								quests[i].SetValue(1);
								break;
							case 2:
								quests[i].SetValue(1);
								break;
						}
						GeneralStats.firstQuestsReset.SetValue(true);
						firstReset = true;
					}
				}
				// Otherwise each slot changes to a quest other than its current one. Slot 0
				// toggles between 0 and 1, slot 1 picks from 0..2, and slot 2 picks from 0..2, or
				// 0..3 when a ship upgrade is available. A value of -1 allows any index. For
				// example, slot 1 at 2 builds the list {0, 1}.
				if(!firstReset)
				{
					System.Collections.Generic.List<int> questList = new System.Collections.Generic.List<int>();
					questList.Clear();
					switch(i)
					{
						case 0:
							if(quests[i].content == -1)
							{
								quests[i].SetValue(UnityEngine.Random.value > 0.5 ? 0 : 1);
							}
							else
							{
								quests[i].SetValue(quests[i].content == 0 ? 1 : 0);
							}
							break;
						case 1:
							if(quests[i].content == -1)
							{
								quests[i].SetValue(UnityEngine.Random.Range(0, 3));
							}
							else
							{
								for(int j = 0; j < 3; j++)
								{
									if(quests[i].content != j)
									{
										questList.Add(j);
									}
								}
								quests[i].SetValue(questList[UnityEngine.Random.Range(0, questList.Count)]);
							}
							break;
						case 2:
							if(quests[i].content == -1)
							{
								quests[i].SetValue(UnityEngine.Random.Range(0, (IsShipUpgradeAvailable() ? 4 : 3)));
							}
							else
							{
								for(int j = IsShipUpgradeAvailable() ? 4 : 3, k = 0; k < j; k++)
								{
									if(quests[i].content != k)
									{
										questList.Add(k);
									}
								}
								quests[i].SetValue(questList[UnityEngine.Random.Range(0, questList.Count)]);
							}
							break;						
					}
				}
				// Resets the chosen quest's saved quantity, state and progress so each new cycle
				// starts from zero.
				currentQuests[i] = questLevels[i][quests[i].content];
				currentQuests[i].currentQuantity.SetValue(0);
				currentQuests[i].state.SetValue(-1);
				currentQuests[i].progress = 0;
				currentQuests[i].index = quests[i].content;
				currentQuests[i].id = i;
				currentQuests[i].targetQuantity = questLevels[i][quests[i].content].targetQuantity;
			}
			isFinalRewardReceived.SetValue(false);
		}
		if(QuestsBoard.instance != null)
		{
			// Passes true to the board's chest timer while the final reward has not been received.
			QuestsBoard.instance.SetChestActiveTimer(!isFinalRewardReceived.content);
		}
		ReloadCurrentQuests();
	}
	
	public static bool RelicQuestActive()
	{
		foreach (DailyMeta quest in currentQuests)
		{
			// Returns true while any current quest of this type is still below full progress.
			if(quest.quest == QuestType.FindReliq && quest.progress < 1)
			{
				return true;
			}
		}
		return false;
	}

	public static bool ShellQuestActive()
	{
		foreach (DailyMeta quest in currentQuests)
		{
			if(quest.quest == QuestType.FishShells && quest.progress < 1)
			{
				return true;
			}
		}
		return false;
	}

	static bool IsShipUpgradeAvailable()
	{
		bool isUpgradeAvailable = false;
		foreach (ZoneMeta meta in GeneralStats.zoneMetas)
		{
			// Returns true when any zone with a state above -1 has its first boat at a state below
			// 2.
			if(meta.state.content > -1 && meta.boats[0].state.content < 2)
			{
				isUpgradeAvailable = true;
				break;
			}
		}
		return isUpgradeAvailable;
	}

	public static bool QuestCompleted()
	{
		for(int i = 0; i < 3; i++)
		{
			// Any slot whose state is 1 or above counts as completed.
			if(currentQuests[i].state.content >= 1)
			{
				return true;
			}
		}
		return false;
	}
	
	public static void QuestEvent(QuestType _type, int _quantity)
	{
		// Events are counted only when the tutorial phase is negative or has reached
		// OpenChestQuest.
		if(GeneralStats.tutorialPhase.content < 0 || GeneralStats.tutorialPhase.content > TutorialList.TutorialPhase.OpenChestQuest - 1)
		{
			for(int i = 0; i < 3; i++)
			{
				if(currentQuests[i].quest == _type)
				{
					// Quests that have already reached their target ignore further events.
					if(currentQuests[i].currentQuantity.content < currentQuests[i].targetQuantity)
					{
						currentQuests[i].currentQuantity.SetValue(currentQuests[i].currentQuantity.content + _quantity);
						// Progress is computed from the uncapped sum, and then the quantity is
						// capped at the target. For a target of 5, a quantity of 4 plus 3 gives 7,
						// so progress becomes 1 and 5 is stored.
						currentQuests[i].progress = Mathf.Clamp((float)currentQuests[i].currentQuantity.content / (float)currentQuests[i].targetQuantity, 0, 1);
						if(currentQuests[i].currentQuantity.content >= currentQuests[i].targetQuantity)
						{
							currentQuests[i].currentQuantity.SetValue(currentQuests[i].targetQuantity);
						}
						// Each case passes a literal index because a lambda capturing the loop
						// variable i would see its value when the queue runs, not its value now.
						switch(i)
						{
							case 0:
								UIController.instance.notificationQueue.Add(() =>
								{
									UpdateAndSendQuestNotification(0);
									QuestNotification.instance.LaunchNotification();
								});
								break;
							case 1:
								UIController.instance.notificationQueue.Add(() =>
								{
									UpdateAndSendQuestNotification(1);
									QuestNotification.instance.LaunchNotification();
								});
								break;
							case 2:
								UIController.instance.notificationQueue.Add(() =>
								{
									UpdateAndSendQuestNotification(2);
									QuestNotification.instance.LaunchNotification();
								});
								break;
						}
					}
				}
			}		
		}
	}
	
	public static void UpdateAndSendQuestNotification(int currentQuestIndex)
	{
		QuestNotification.instance.descriptionText.text = currentQuests[currentQuestIndex].GetDescription();
		QuestNotification.instance.quantityText.text = currentQuests[currentQuestIndex].currentQuantity.content.ToString() + "/" + currentQuests[currentQuestIndex].targetQuantity.ToString();
		// isComplete becomes true only when progress has reached 1 and the flag was false. In
		// every other case, including when it was already true, it is cleared.
		if(currentQuests[currentQuestIndex].progress >= 1 && !QuestNotification.instance.isComplete)
		{
			QuestNotification.instance.isComplete = true;
		}
		else
		{
			QuestNotification.instance.isComplete = false;
		}
		QuestNotification.instance.isReady = true;
		QuestNotification.instance.ID = currentQuestIndex;
		UIController.instance.delayedNotifications = true;
	}
}
