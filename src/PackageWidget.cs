using System;
using UnityEngine;
using TMPro;
using Holoville.HOTween;

/// <summary>
/// One row of the pack list: the pack's name, its stars out of three a level, and whether it is
/// locked (past the saved pack), open or cleared; the row after the last pack says coming soon. A
/// tap on an open or cleared pack raises OnClickEvent with its index.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class PackageWidget : BMRecycler
{
	public static event Action<int> OnClickEvent;

	[SerializeField]
	private TextMeshPro title;
	[SerializeField]
	private TextMeshPro textStar;
	[SerializeField]
	private tk2dSprite icon;
	[SerializeField]
	private tk2dSprite bg;

	private int index;
	private bool isLock;

	public Transform myTransform { get { return transform; } }

	void Awake()
	{
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}

	public void SetInfo(int index, Data.Pack pack)
	{
		this.index = index;
		title.text = Singleton<LocalizationManager>.Instance.GetString(string.Format("package_{0}_b", index + 1));

		int stars = 0;
		for (int i = 0; i < pack.levels.Length; i++)
		{
			stars += pack.levels[i].record.starCount;
		}
		textStar.gameObject.SetActive(true);
		textStar.text = string.Format("{0}/{1}", stars, pack.levels.Length * 3);

		isLock = index > DataContainer<Data.Root>.Data.gameData.record.currentPackageIndex;
		icon.gameObject.SetActive(true);
		if (pack.record.isClearPack)
			icon.SetSprite("package_clear");
		else if (isLock)
			icon.SetSprite("package_lock");
		else
			icon.SetSprite("package_open");
	}

	public void SetSelect(bool selected)
	{
		bg.SetSprite(selected ? "package_bg_select" : "package_bg");
	}

	public void SetComingsoon()
	{
		isLock = true;
		title.text = Singleton<LocalizationManager>.Instance.GetString("package_comingsoon");
		textStar.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
	}

	/// <summary>The lock shows, the row swells, the lock opens and the row settles back.</summary>
	public Sequence UnlockAnimation()
	{
		icon.SetSprite("package_lock");
		Sequence seq = new Sequence();
		seq.Append(HOTween.To(myTransform, 0.6f, new TweenParms().Prop("localScale", Vector3.one * 1.2f)));
		seq.InsertCallback(0.6f, () => icon.SetSprite("package_open"));
		seq.Append(HOTween.To(myTransform, 0.4f, new TweenParms().Prop("localScale", Vector3.one)));
		seq.Play();
		return seq;
	}

	void OnClick()
	{
		if (isLock)
			return;
		if (OnClickEvent != null)
			OnClickEvent(index);
	}
}
