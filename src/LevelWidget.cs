using System;
using UnityEngine;
using TMPro;
using Holoville.HOTween;

/// <summary>
/// One row of the level list: the level's number, whether it is locked (past the saved level),
/// open or cleared, and the best stars of a cleared level. A tap on a level that is not locked
/// raises OnClickEvent with its index in the pack.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class LevelWidget : BMRecycler
{
	public static event Action<int> OnClickEvent;

	[SerializeField]
	private TextMeshPro number;
	[SerializeField]
	private tk2dSprite bg;
	[SerializeField]
	private tk2dSprite[] stars;

	private int index;
	private bool isLock;

	void Awake()
	{
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}

	public void SetInfo(int index, Data.Level level)
	{
		Show(index, level, level.record.starCount);
	}

	/// <summary>
	/// Shows the cleared level with its stars off, then turns them on one by one; the level's record
	/// keeps that its clear animation was played.
	/// </summary>
	public Sequence StarAnimation(int index, Data.Level level)
	{
		Show(index, level, 0);
		level.record.isClearAnimation = true;
		level.SaveContext();

		Sequence seq = new Sequence();
		for (int i = 0; i < level.record.starCount && i < stars.Length; i++)
		{
			tk2dSprite star = stars[i];
			seq.InsertCallback((i + 1) * 0.3f, () =>
			{
				star.SetSprite("star_on");
				BMSoundHelper.Play("star_add");
			});
		}
		seq.Play();
		return seq;
	}

	void Show(int index, Data.Level level, int starOn)
	{
		this.index = index;
		number.text = string.Format("{0}", index + 1);

		Data.GameRecord record = DataContainer<Data.Root>.Data.gameData.record;
		isLock = level.packIndex > record.currentPackageIndex
			|| (level.packIndex == record.currentPackageIndex && level.levelIndex > record.currentLevelIndex);
		if (level.record.isClear)
			bg.SetSprite("level_clear");
		else if (isLock)
			bg.SetSprite("level_lock");
		else
			bg.SetSprite("level_open");

		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].gameObject.SetActive(level.record.isClear);
			stars[i].SetSprite(i < starOn ? "star_on" : "star_off");
		}
	}

	void OnClick()
	{
		if (isLock)
			return;
		if (OnClickEvent != null)
			OnClickEvent(index);
	}
}
