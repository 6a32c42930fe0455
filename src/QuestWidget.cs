using System;
using UnityEngine;
using SPT;

/// <summary>One quest row of the quest popup.</summary>
public class QuestWidget : BMRecycler
{
	public static event Action<QuestWidget, Vector3> OnAnimation;

	public QuestData data;

	public int Index { get; private set; }
	public int QuestState { get; private set; }

	public void SetQuest(QuestData quest, int index)
	{
		data = quest;
		Index = index;
	}
}
