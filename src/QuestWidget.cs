using System;
using UnityEngine;
using TMPro;
using PriveLio;
using SPT;

/// <summary>
/// One quest row of the quest popup: the quest's description, the category's count against the
/// quest's, its coins, the claim button while the quest is done and not claimed, and the claimed
/// mark. Claiming pays the coins into the wallet and raises OnAnimation with where the coin flies
/// from; the popup then moves the rows.
/// </summary>
public class QuestWidget : BMRecycler
{
	public static event Action<QuestWidget, Vector3> OnAnimation;

	[SerializeField]
	private TextMeshPro textDesc;
	[SerializeField]
	private TextMeshPro textProgress;
	[SerializeField]
	private TextMeshPro textReward;
	[SerializeField]
	private tk2dUIItem btnReward;
	[SerializeField]
	private tk2dSprite complete;

	public QuestData data;

	public int Index { get; private set; }
	public int QuestState { get; private set; }

	private void Awake()
	{
		btnReward.OnClick += OnClickReward;
	}

	public void SetQuest(QuestData quest, int index)
	{
		data = quest;
		Index = index;
		QuestState = QuestManager.Instance.GetState(quest);

		int count = Mathf.Min(QuestManager.Instance.GetCount(quest.category), quest.count);
		textDesc.text = string.Format(LocalizationManager.Instance.GetString(quest.desc), quest.count);
		textProgress.text = string.Format("{0}/{1}", count, quest.count);
		textReward.text = quest.reward.ToString();

		btnReward.gameObject.SetActive(QuestState == QuestManager.STATE_DONE);
		complete.gameObject.SetActive(QuestState == QuestManager.STATE_CLAIMED);
	}

	private void OnClickReward()
	{
		if (QuestState != QuestManager.STATE_DONE)
			return;

		BMSoundHelper.Play("btn_click");

		QuestManager.Instance.Claim(data);
		QuestState = QuestManager.STATE_CLAIMED;

		Wallet.Gain("coin", data.reward, "quest");
		Wallet.Save();

		if (OnAnimation != null)
			OnAnimation(this, btnReward.transform.position);
	}
}
