/*
 * Adds a remaining-amount suffix to each mission label of the current mission group, on enable and
 * again every frame. Each pass first cuts the label at its first colon, which removes the previous
 * suffix. Unless the mission is skipped, it then appends ": " and the localized progress text
 * filled with objective minus progress. Labels are indexed by position within the group, so
 * missionLabels needs at least as many entries as the group has missions.
 */
using System;
using System.Globalization;
using I2.Loc;
using UnityEngine;

public class MenuGameplayMissionUpdater : MonoBehaviour
{
	[SerializeField]
	private UILabel[] missionLabels;

	[SerializeField]
	private bool showOneRaceMissions;

	private string progressText;

	// Read in Awake, as OnEnable runs before Start and already uses it.
	void Awake ()
	{
		progressText = LocalizationManager.Sources[0].GetTermTranslation("TEXTOS/MISSION_PROGRESS");
	}

	void Start ()
	{
		Missions.Instance.OnMissionCompleted += OnMissionFinished;
		Missions.Instance.OnMissionGroupCompleted += OnMissionGroupFinished;
	}

	void OnEnable ()
	{
		updateMissionTexts();
	}

	public void OnMissionFinished (int missionIndex)
	{
	}

	public void OnMissionGroupFinished ()
	{
	}

	void Update()
	{
		// The suffix is rebuilt every frame. Stripping it first keeps it from piling up.
		updateMissionTexts();
	}

	void updateMissionTexts ()
	{
		int firstMissionIndex = Missions.Instance.GetFirstMissionInGroup();
		for (int mix = 0; mix < Missions.Instance.GetNumMissionsInGroup(); mix++)
		{
			int missionIndex = firstMissionIndex + mix;
			int missionObjective = Missions.Instance.GetMissionObjective(missionIndex);
			float missionProgress = Missions.Instance.GetMissionProgress(missionIndex);

			// This runs before the skip checks, so a skipped mission also loses any suffix it had.
			removePregressTextFrom(mix);

			if (Missions.Instance.IsOneRaceMission(missionIndex) && !showOneRaceMissions)
				continue;

			// Objectives of 1 or less show no count.
			if (Missions.Instance.IsOneActionMission(missionIndex) || Missions.Instance.IsMissionDone(missionIndex) || missionObjective <= 1)
				continue;

			// Example: objective 1500 and progress 200 leave 1300. With "#,#" in the invariant
			// culture that gives "1,300", and the comma is then swapped to make "1.300".
			missionLabels[mix].text += ": " + string.Format(progressText, (missionObjective - missionProgress).ToString("#,#", CultureInfo.InvariantCulture).Replace(",", "."));
		}
	}

	void removePregressTextFrom (int missionLabelIndex)
	{
		// The cut happens at the first colon, so a label's own text must not contain one or it
		// will be shortened too.
		int progressTextLocation = missionLabels[missionLabelIndex].text.IndexOf(":");
		if (progressTextLocation >= 0)
			missionLabels[missionLabelIndex].text = missionLabels[missionLabelIndex].text.Remove(progressTextLocation);
	}
}
