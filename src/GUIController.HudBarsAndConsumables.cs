/*
 * Drives the in-race HUD for timed power-up bars, the floating score and coin popup text, the
 * score multiplier label, the start-of-race go animation and the consumables button and panel. The
 * coin multiplier, impulse and shield updaters poll the player controller each call. On activation
 * an updater claims bar slot 1, 2 or 3, drains it as remaining time over starting time, and on
 * expiry hands the slot back through UpdateBars. UpdateBars, OrderBars and RellocateBar close the
 * gap by copying the remaining bars' look into the freed slot and rebinding the owning effect, so
 * the spare widgets end up last and get hidden. The popup text is animated by TextAdd and
 * WaitForTextAdd, with one queued message replayed by the ResetTextAdd coroutine, and the
 * consumables panel pauses the game while it is open.
 */
using UnityEngine;
using System.Collections;

public partial class GUIController : MonoBehaviour
{
	private void UpdateMultCoin()
	{
		// Active only while a player controller exists and reports coin multiply on; the else
		// branch cleans up once after it stops.
		if (GameController.instace.GetPlayerController () != null && GameController.instace.GetPlayerController ().IsCoinMultiplyActive ()) {
			// First call after activation: multCoinEnable latches so slot selection and setup run
			// once per activation.
			if (!multCoinEnable) {
				// The starting duration is kept as the divisor for the draining bar.
				multCoinTime = GameController.instace.GetPlayerController ().timeCoinMultiply;
				multCoinEnable = true;

				// assign item 3, 2 or 1
				if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () > 2) {
					// More than two timed items reported active puts this effect in slot 3,
					// exactly two in slot 2, otherwise slot 1.
					multCoinIcon = itemIcon3;
					coinMultValueIcon = itemIconMultiplier3;
					multCoinBar = itemBar3;
					multCoinBackground = itemBackground3;
					multCoinForeground = itemForeground3;
					// Enables the spark's parent mask, shows the spark with this effect's mask
					// texture and restarts its position tween from the beginning so it replays on
					// every activation.
					icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon3Spark.SetActive (true);
					icon3Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkCoinMult;
					icon3Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon3Spark.GetComponent<TweenPosition>().PlayForward ();
				} else if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () == 2) {
					multCoinIcon = itemIcon2;
					coinMultValueIcon = itemIconMultiplier2;
					multCoinBar = itemBar2;
					multCoinBackground = itemBackground2;
					multCoinForeground = itemForeground2;
					icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon2Spark.SetActive (true);
					icon2Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkCoinMult;
					icon2Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon2Spark.GetComponent<TweenPosition>().PlayForward ();
				} else {
					multCoinIcon = itemIcon1;
					coinMultValueIcon = itemIconMultiplier1;
					multCoinBar = itemBar1;
					multCoinBackground = itemBackground1;
					multCoinForeground = itemForeground1;
					icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon1Spark.SetActive (true);
					icon1Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkCoinMult;
					icon1Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon1Spark.GetComponent<TweenPosition>().PlayForward ();
				}

				multCoinIcon.spriteName = multCoinIconName;
				// Picks the icon whose multiplierValue matches the current coin multiplier; if
				// several match the last wins, and if none match the previous sprite name stays.
				for (int i = 0; i < multValueIconName.Length; i++) {
					if (multValueIconName [i].multiplierValue == GameController.Instance.coinMultiplyValue) {
						coinMultValueIcon.spriteName = multValueIconName [i].multiplierIconName;
					}		
				}

				// Starts full and takes the multScore colour pair.
				multCoinBar.value = 1;
				multCoinBackground.color = multScoreColorBack;
				multCoinForeground.color = multScoreColorFore;

				ShowItemBar (multCoinBar.transform, multCoinIcon);
			} else {
				// Remaining time over starting time, e.g. started at 10, 4 left gives 0.4.
				multCoinBar.value = GameController.instace.GetPlayerController ().timeCoinMultiply / multCoinTime;
			}	
		} else {
			// Runs once on the transition to inactive, because multCoinEnable is cleared here.
			if (multCoinEnable) {
				multCoinTime = 0;
				multCoinBar.value = 0;
				multCoinEnable = false;
				// Passes this effect's own fields by ref, so after compaction they point at
				// whichever slot was freed, and that slot is hidden.
				UpdateBars (itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1,
							itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2,
							itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3,
							ref multCoinBar, ref multCoinBackground, ref multCoinForeground, ref multCoinIcon, ref coinMultValueIcon);
			}
		}
	}

	private void UpdateImpulse()
	{
		// Same activation, drain and release cycle as the coin multiplier, driven by the impulse
		// flag and timeImpulse.
		if (GameController.instace.GetPlayerController () != null && GameController.instace.GetPlayerController ().IsImpulseActive ()) {
			if (!impulseEnable) {
				impulseTime = GameController.instace.GetPlayerController ().timeImpulse;
				impulseEnable = true;

				// assign item 3, 2 or 1
				if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () > 2) {
					// Slot choice follows the same count rule: more than two gives slot 3, two
					// gives slot 2, otherwise slot 1.
					impulseIcon = itemIcon3;
					impulseBar = itemBar3;
					impulseBackground = itemBackground3;
					impulseForeground = itemForeground3;
					impulseMultIcon = itemIconMultiplier3;
					icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon3Spark.SetActive (true);
					icon3Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkImpulse;
					icon3Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon3Spark.GetComponent<TweenPosition>().PlayForward ();
				} else if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () == 2) {
					impulseIcon = itemIcon2;
					impulseBar = itemBar2;
					impulseBackground = itemBackground2;
					impulseForeground = itemForeground2;
					impulseMultIcon = itemIconMultiplier2;
					icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon2Spark.SetActive (true);
					icon2Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkImpulse;
					icon2Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon2Spark.GetComponent<TweenPosition>().PlayForward ();
				} else {
					impulseIcon = itemIcon1;
					impulseBar = itemBar1;
					impulseBackground = itemBackground1;
					impulseForeground = itemForeground1;
					impulseMultIcon = itemIconMultiplier1;
					icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon1Spark.SetActive (true);
					icon1Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkImpulse;
					icon1Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon1Spark.GetComponent<TweenPosition>().PlayForward ();
				}

				impulseIcon.spriteName = impulseIconName;
				// Impulse shows no multiplier value, so the slot's multiplier sprite is blanked in
				// case a previous owner left one.
				impulseMultIcon.spriteName = string.Empty;
				impulseBar.value = 1;
				impulseBackground.color = impulseColorBack;
                impulseForeground.color = impulseColorFore;

                ShowItemBar (impulseBar.transform, impulseIcon);
			} else {
				// Fraction of impulse time left, e.g. 6 of 12 gives 0.5.
				impulseBar.value = GameController.instace.GetPlayerController ().timeImpulse / impulseTime;
			}
		} else {
			if (impulseEnable) {
				impulseTime = 0;
				impulseBar.value = 0;
				impulseEnable = false;
				// Frees the impulse slot and lets the other visible bars close the gap.
				UpdateBars (itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1,
							itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2,
							itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3,
							ref impulseBar, ref impulseBackground, ref impulseForeground, ref impulseIcon, ref impulseMultIcon);
			}
		}
	}

	private void UpdateShield()
	{
		// Besides the shield flag, the remaining time must be above zero, so the bar releases as
		// soon as timeShield reaches zero.
		if (GameController.Instance.GetPlayerController () != null && GameController.Instance.GetPlayerController ().IsShieldActive () && GameController.Instance.GetPlayerController().timeShield > 0) {
			if (!shieldEnable) {
				// Starting shield time, used as the divisor for the bar.
				shieldTime = GameController.instace.GetPlayerController ().timeShield;
				shieldEnable = true;
				
				// assign item 3, 2 or 1
				if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () > 2) {
					shieldIcon = itemIcon3;			
					shieldBar = itemBar3;
					shieldBackground = itemBackground3;
					shieldForeground = itemForeground3;
					shieldMultIcon = itemIconMultiplier3;
					icon3Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon3Spark.SetActive (true);
					icon3Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkShield;
					icon3Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon3Spark.GetComponent<TweenPosition>().PlayForward ();
				} else if (GameController.instace.GetPlayerController ().NumItemsWithTimeBarActive () == 2) {
					shieldIcon = itemIcon2;
					shieldBar = itemBar2;
					shieldBackground = itemBackground2;
					shieldForeground = itemForeground2;
					shieldMultIcon = itemIconMultiplier2;
					icon2Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon2Spark.SetActive (true);
					icon2Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkShield;
					icon2Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon2Spark.GetComponent<TweenPosition>().PlayForward ();
				} else {
					shieldIcon = itemIcon1;
					shieldBar = itemBar1;
					shieldBackground = itemBackground1;
					shieldForeground = itemForeground1;
					shieldMultIcon = itemIconMultiplier1;
					icon1Spark.GetComponentInParent<SpriteMask>().enabled = true;
					icon1Spark.SetActive (true);
					icon1Spark.transform.parent.GetComponent<SpriteMask> ().texture = sparkShield;
					icon1Spark.GetComponent<TweenPosition>().ResetToBeginning ();
					icon1Spark.GetComponent<TweenPosition>().PlayForward ();
				}

				shieldIcon.spriteName = shieldIconName;
				// Blanks the multiplier sprite the slot may still carry from a previous owner.
				shieldMultIcon.spriteName = string.Empty;				
				shieldBar.value = 1;
				shieldBackground.color = shieldColorBack;
                shieldForeground.color = shieldColorFore;

                ShowItemBar (shieldBar.transform, shieldIcon);
			} else {
				// Fraction of shield time left, e.g. 3 of 15 gives 0.2.
				shieldBar.value = GameController.instace.GetPlayerController ().timeShield / shieldTime;
			}
		} else {
			if (shieldEnable) {
				shieldTime = 0;
				shieldBar.value = 0;
				shieldEnable = false;
				// Releases the shield slot through the shared compaction.
				UpdateBars (itemBar1, itemBackground1, itemForeground1, itemIcon1, itemIconMultiplier1,
							itemBar2, itemBackground2, itemForeground2, itemIcon2, itemIconMultiplier2,
							itemBar3, itemBackground3, itemForeground3, itemIcon3, itemIconMultiplier3,
							ref shieldBar, ref shieldBackground, ref shieldForeground, ref shieldIcon, ref shieldMultIcon);
			}
		}
	}

	/// <summary>
	/// Decides which visible bars must move into the ending bar's slot, then hides whichever slot
	/// is left spare.
	/// </summary>
	private void UpdateBars(UISlider bar1, UISprite back1, UISprite fore1, UISprite icon1, UISprite multiplierIcon1,
							UISlider bar2, UISprite back2, UISprite fore2, UISprite icon2, UISprite multiplierIcon2,
							UISlider bar3, UISprite back3, UISprite fore3, UISprite icon3, UISprite multiplierIcon3,
							ref UISlider barEnding, ref UISprite backEnding, ref UISprite foreEnding, ref UISprite iconEnding, ref UISprite multiplierIconEnding)
	{
		// A bar moves only if it is a different slot, is visible (background enabled) and has a
		// greater top anchor offset than the ending bar.
		bool willSwitch1 = bar1 != barEnding && back1.enabled && bar1.GetComponent<UIWidget>().topAnchor.absolute > barEnding.GetComponent<UIWidget>().topAnchor.absolute;
		bool willSwitch2 = bar2 != barEnding && back2.enabled && bar2.GetComponent<UIWidget>().topAnchor.absolute > barEnding.GetComponent<UIWidget>().topAnchor.absolute;
		bool willSwitch3 = bar3 != barEnding && back3.enabled && bar3.GetComponent<UIWidget>().topAnchor.absolute > barEnding.GetComponent<UIWidget>().topAnchor.absolute;

		// Two bars to move go through OrderBars so they shift in anchor order.
		if (willSwitch1 && willSwitch2) {
			OrderBars(bar1, back1, fore1, icon1, multiplierIcon1, 
						bar2, back2, fore2, icon2, multiplierIcon2,
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
		} else if (willSwitch1 && willSwitch3) {
			OrderBars(bar1, back1, fore1, icon1, multiplierIcon1, 
						bar3, back3, fore3, icon3, multiplierIcon3,
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
		} else if (willSwitch2 && willSwitch3) {
			OrderBars(bar2, back2, fore2, icon2, multiplierIcon2, 
						bar3, back3, fore3, icon3, multiplierIcon3,
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);			
		} else if (willSwitch1) {
			// One bar to move: its state goes into the ending slot, the refs now name the moved
			// bar's old slot, and that slot is hidden.
			RellocateBar(bar1, back1, fore1, icon1, multiplierIcon1,
							ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
			HideItemBar(barEnding.transform, iconEnding);
		} else if (willSwitch2) {
			RellocateBar(bar2, back2, fore2, icon2, multiplierIcon2,
							ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
			HideItemBar(barEnding.transform, iconEnding);
		} else if (willSwitch3) {
			RellocateBar(bar3, back3, fore3, icon3, multiplierIcon3,
							ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
			HideItemBar(barEnding.transform, iconEnding);
		} else {
			// No bar sits beyond the ending one, so its own slot is simply hidden.
			HideItemBar(barEnding.transform, iconEnding);
		}
	}

	/// <summary>
	/// Moves two bars into the freed slot one after another, lower top anchor first. Example:
	/// ending slot at 10, bars at 40 and 70: the bar at 40 fills slot 10, the refs then name slot
	/// 40, the bar at 70 fills slot 40, and slot 70 is hidden.
	/// </summary>
	private void OrderBars(	UISlider bar1, UISprite back1, UISprite fore1, UISprite icon1, UISprite multiplier1, 
							UISlider bar2, UISprite back2, UISprite fore2, UISprite icon2, UISprite multiplier2,
							ref UISlider barEnding, ref UISprite backEnding, ref UISprite foreEnding, ref UISprite iconEnding, ref UISprite multiplierIconEnding)
	{
		if (bar1.GetComponent<UIWidget>().topAnchor.absolute < bar2.GetComponent<UIWidget>().topAnchor.absolute) {
			RellocateBar(bar1, back1, fore1, icon1, multiplier1, 
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);

			RellocateBar(bar2, back2, fore2, icon2, multiplier2, 
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
			HideItemBar(barEnding.transform, iconEnding);
		} else {
			RellocateBar(bar2, back2, fore2, icon2, multiplier2, 
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);

			RellocateBar(bar1, back1, fore1, icon1, multiplier1, 
						ref barEnding, ref backEnding, ref foreEnding, ref iconEnding, ref multiplierIconEnding);
			HideItemBar (barEnding.transform, iconEnding);
		}
	}

	// the barStaiyng will be dissapearing
	private void RellocateBar(	UISlider barStaying, UISprite backStaying, UISprite foreStaying, UISprite iconStaying, UISprite multiplierStaying,
								ref UISlider barEnding, ref UISprite backEnding, ref UISprite foreEnding, ref UISprite iconEnding, ref UISprite multiplierIconEnding)
	{
		// Copies the staying bar's fill, colours, icon sprite, icon horizontal anchor and
		// multiplier sprite onto the ending slot's widgets.
		barEnding.value = barStaying.value;
		backEnding.color = backStaying.color;
		foreEnding.color = foreStaying.color;
		iconEnding.spriteName = iconStaying.spriteName;
		iconEnding.leftAnchor.absolute = iconStaying.leftAnchor.absolute;
		multiplierIconEnding.spriteName = multiplierStaying.spriteName;

		UISlider auxBar = barStaying;
		UISprite auxBack = backStaying;
		UISprite auxFore = foreStaying;
		UISprite auxIcon = iconStaying;
		UISprite auxMultIcon = multiplierStaying;

		// take over the stored bars
		if (barStaying == nitroBar && nitroEnable) {
			nitroBar = barEnding;
			nitroBackground = backEnding;
			nitroForeground = foreEnding;
			nitroIcon = iconEnding;
			nitroMultIcon = multiplierIconEnding;
		} else if (barStaying == magnetBar && magnetEnable) {
			magnetBar = barEnding;
			magnetBackground = backEnding;
			magnetForeground = foreEnding;
			magnetIcon = iconEnding;
			magnetMultIcon = multiplierIconEnding;
		} else if (barStaying == multScoreBar && multScoreEnable) {
			multScoreBar = barEnding;
			multScoreBackground = backEnding;
			multScoreForeground = foreEnding;
			multScoreIcon = iconEnding;
			scoreMultValueIcon = multiplierIconEnding;
		} else if (barStaying == multCoinBar && multCoinEnable) {
			multCoinBar = barEnding;
			multCoinBackground = backEnding;
			multCoinForeground = foreEnding;
			multCoinIcon = iconEnding;
			coinMultValueIcon = multiplierIconEnding;
		} else if (barStaying == impulseBar && impulseEnable) {
			impulseBar = barEnding;
			impulseBackground = backEnding;
			impulseForeground = foreEnding;
			impulseIcon = iconEnding;
			impulseMultIcon = multiplierIconEnding;
		} else if (barStaying == shieldBar && shieldEnable) {
			shieldBar = barEnding;
			shieldBackground = backEnding;
			shieldForeground = foreEnding;
			shieldIcon = iconEnding;
			shieldMultIcon = multiplierIconEnding;
		}

		// The ref parameters now name the staying widgets, which are the spare slot; callers
		// either hide it or move another bar into it.
		barEnding = auxBar;
		backEnding = auxBack;
		foreEnding = auxFore;
		iconEnding = auxIcon;
		multiplierIconEnding = auxMultIcon;
	}

	private void ShowItemBar(Transform item, UISprite itemIcon)
	{
		// The icon's enabled state serves as the visibility flag, so repeated calls do nothing.
		// Only the item's direct children are enabled.
		if (!itemIcon.enabled) {
			foreach (Transform t in item.transform) {
				UISprite s = t.gameObject.GetComponent<UISprite> ();
				if (s != null) {
					s.enabled = true;
				}
			}
			itemIcon.enabled = true;
			// Restarts the icon's scale tween so the pop-in plays each time the bar appears.
			itemIcon.GetComponent<TweenScale>().ResetToBeginning ();
			itemIcon.GetComponent<TweenScale>().PlayForward ();
		}
	}

	private void HideItemBar(Transform item, UISprite itemIcon)
	{
		// Disables each UISprite on the item's direct children and the icon; no tween is played on
		// hide.
		if (itemIcon.enabled) {
			foreach (Transform t in item.transform) {
				UISprite s = t.gameObject.GetComponent<UISprite> ();
				if (s != null) {
					s.enabled = false;
				}
			}
			itemIcon.enabled = false;
		}
	}

	public void TextAdd(string text, bool addCoins)
	{
		// While a popup is on screen, the new text is queued in a single slot, so a later call
		// overwrites an earlier queued one.
		if (textAdd.gameObject.activeInHierarchy) {
			nextTextAdd = text;
			nextTextAddCoins = addCoins;
			float dec = 0.2f;
			if (addCoins)
				dec = 0.5f;
			// Shortens the current popup to end dec seconds from now, e.g. started at 3.0, now
			// 3.3, dec 0.2 gives a countdown of 0.5, ending at 3.5; the faster alpha step fades it
			// in time.
			scCountDown = Time.time - textAddTime + dec;
			incAlpha = 0.1f;
		} else {
			// A fresh popup lasts 1 second, fades at 0.04 alpha per update and starts from the
			// configured alpha and initial anchors.
			textAdding = true;

			textAddTime = Time.time;
			scCountDown = 1;
			incAlpha = 0.04f;
			textAdd.gameObject.SetActive (true);
			textAdd.text = text;
			if (addCoins) {
				textAdd.color = coinsAddColor;
			} else {
				textAdd.color = scoreAddColor;
			}
			textAdd.color = new Color (textAdd.color.r, textAdd.color.g, textAdd.color.b, textAddAlpha);
			textAdd.topAnchor.absolute = textAddIniTop;
			textAdd.bottomAnchor.absolute = textAddIniBottom;
		}
	}

	private void WaitForTextAdd()
	{
		// Called once per update: the label rises 4 units each call, independent of frame time.
		if (textAdding) {
			
			textAdd.topAnchor.absolute += 4;
			textAdd.bottomAnchor.absolute += 4;
			
			// Fading starts after 40% of the countdown, e.g. 0.4 s of 1 s, and alpha is clamped at
			// 0.
			if (Time.time - textAddTime > scCountDown / 2.5f) {
				if (textAdd.color.a - incAlpha > 0) {
					textAdd.color = new Color (textAdd.color.r, textAdd.color.g, textAdd.color.b, textAdd.color.a - incAlpha);
				} else {
					textAdd.color = new Color (textAdd.color.r, textAdd.color.g, textAdd.color.b, 0);
				}
			}
			
			// ResetTextAdd clears textAdding before its first yield, and Unity runs a coroutine up
			// to its first yield inside StartCoroutine, so this starts it only once.
			if (Time.time - textAddTime > scCountDown) {
				StartCoroutine(ResetTextAdd());
			}
		}
	}

	/// <summary>
	/// Resets the popup at once, deactivates it after one wait, then replays any queued text.
	/// </summary>
	private IEnumerator ResetTextAdd()
	{
		textAdd.text = string.Empty;
		textAddTime = 0;
		scCountDown = 0;
		textAdding = false;
		textAdd.topAnchor.absolute = textAddIniTop;
		textAdd.bottomAnchor.absolute = textAddIniBottom;

		// When time scale is zero it waits for a fixed update, otherwise for the next frame.
		if (Time.timeScale == 0) {
			yield return (new WaitForFixedUpdate());
		} else {
			yield return (null);
		}

		textAdd.gameObject.SetActive (false);

		// Runs only when a text was queued by TextAdd while the popup was showing.
		if (nextTextAdd != string.Empty) {
			if (Time.timeScale == 0) {
				yield return (new WaitForFixedUpdate());
			} else {
				yield return (null);
			}

			// The popup object is inactive now, so TextAdd takes its fresh-start branch.
			TextAdd (nextTextAdd, nextTextAddCoins);

			nextTextAdd = string.Empty;
			nextTextAddCoins = false;
		}
	}

	public void StartScoreX2(){

		// The label is activated only when no mission reward above 1 and no full multiply is in
		// effect.
		if (Missions.instance.GetScoreMultiplyReward () <= 1) {
			if (GameController.instace.GetPlayerController () == null || !GameController.instace.GetPlayerController ().IsFullMultiplyActive ()) {
				x2score.gameObject.SetActive (true);
			}
		}
		// Shown value is reward plus race multiplier when full multiply is on, times the attribute
		// multiplier, e.g. (2 + 3) × 2 gives "X10".
		int toShow = Missions.instance.GetScoreMultiplyReward ();
		if (GameController.instace.GetPlayerController () != null && GameController.instace.GetPlayerController ().IsFullMultiplyActive ())
			toShow += GameController.instace.raceMultiplyValue;

		toShow *= GameAttribute.Instance.multiplyValue;
		x2score.text = "X"+toShow.ToString();
		x2score.color = Color.white;
		// Marks the start of the flash timer used by FlashScore and FlashCoins.
		x2ColorTime = Time.time;
	}
	
	public void FlashScore(){
		if (GameController.instace.GetPlayerController ().IsMultiplyActive ()) {	// if is active
			// Toggles white and yellow at most every 0.2 s; the timer and label are shared with
			// FlashCoins.
			if (Time.time - x2ColorTime > 0.2f) {
				if (x2score.color == Color.white) {
					x2score.color = Color.yellow;	
				} else {
					x2score.color = Color.white;	
				}
				x2ColorTime = Time.time;
			}	
		}
	}
	
	/// <summary>
	/// Restores the label without the attribute multiplier: "X1" when no reward above 1 and no full
	/// multiply, otherwise reward plus race multiplier.
	/// </summary>
	public void EndScoreX2(){

		if (Missions.instance.GetScoreMultiplyReward () <= 1) {
			if (GameController.instace.GetPlayerController () == null || !GameController.instace.GetPlayerController ().IsFullMultiplyActive ()) {
				x2score.text = "X1";
			} else {
				int toShow = Missions.instance.GetScoreMultiplyReward ();
				if (GameController.instace.GetPlayerController () != null && GameController.instace.GetPlayerController ().IsFullMultiplyActive ())
					toShow += GameController.instace.raceMultiplyValue;
				x2score.text = "X"+toShow.ToString();
				x2score.color = Color.white;
			}
		} else {
			int toShow = Missions.instance.GetScoreMultiplyReward ();
			if (GameController.instace.GetPlayerController () != null && GameController.instace.GetPlayerController ().IsFullMultiplyActive ())
				toShow += GameController.instace.raceMultiplyValue;
			x2score.text = "X"+toShow.ToString();
			x2score.color = Color.white;
		}
	}

	/// <summary>
	/// Same flash as FlashScore on the same label, while coin multiply is active.
	/// </summary>
	public void FlashCoins(){
		if (GameController.instace.GetPlayerController ().IsCoinMultiplyActive ()) {	// if is active
			if (Time.time - x2ColorTime > 0.2f) {
				if (x2score.color == Color.white) {
					x2score.color = Color.yellow;	
				} else {
					x2score.color = Color.white;	
				}
				x2ColorTime = Time.time;
			}	
		}
	}
	
	/// <summary>
	/// Plays the Go sound and shows the animation, which DisableGo hides again.
	/// </summary>
	public void EnableGo(){
		SoundManager.Instance.Play ("Go");
		goAnim.SetActive (true);
		StartCoroutine (DisableGo());
	}
	
	/// <summary>
	/// Waits 2 seconds via WaitForSeconds, with an extra fixed-update wait before and after when
	/// time scale is zero.
	/// </summary>
	public IEnumerator DisableGo(){
		if (Time.timeScale == 0) {
			yield return (new WaitForFixedUpdate());
		}
		yield return (new WaitForSeconds(2));
		if (Time.timeScale == 0) {
			yield return (new WaitForFixedUpdate());
		}
		goAnim.SetActive (false);
	}

	public void ShowConsumiblesBtt()
	{
		// Skipped during the tutorial; the race time is recorded to time the button out.
		if (!GameController.instace.IsDoingTutorial ()) {
			showConsumibles.SetActive (true);
			showConsumiblesTime = GameController.instace.raceTime;
		}
	}

	public bool IsShowingConsumiblesBtt()
	{
		return showConsumibles.activeInHierarchy;
	}

	/// <summary>
	/// While the button shows, it is greyed and disabled during pause and hidden once its time runs
	/// out or the player has no life left.
	/// </summary>
	private void UpdateConsumiblesBtt()
	{
		if (IsShowingConsumiblesBtt ()) {
			if (GameAttribute.gameAttribute.pause) {
				showConsumiblesBtt.enabled = false;
				showConsumiblesBtt.defaultColor = Color.gray;
				showConsumiblesLabel.color = Color.gray;
			} else {
				showConsumiblesBtt.enabled = true;
				showConsumiblesBtt.defaultColor = Color.white;
				showConsumiblesLabel.color = Color.white;
			}

			// E.g. shown at race time 12 with a duration of 5, it hides once race time passes 17.
			if (GameController.instace.raceTime > showConsumiblesTime + showConsumiblesDuration || (GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life <= 0)) {
				HideConsumiblesBtt ();
			}
		}
	}

	private void HideConsumiblesBtt()
	{
		showConsumibles.SetActive (false);
	}

	/// <summary>
	/// Disables the pause button and hides the offer button before showing the refreshed panel and
	/// pausing the game.
	/// </summary>
	public void OpenPanelConsumibles()
	{
		DisablePauseBtt ();
		HideConsumiblesBtt ();
		StartPanelConsumibles ();
		UpdatePanelConsumibles ();
		panelConsumibles.SetActive (true);
		GameAttribute.gameAttribute.Pause ();
	}

	/// <summary>
	/// Hides the panel, refreshes power-ups and their highlights, then re-enables pause and
	/// resumes.
	/// </summary>
	public void ClosePanelConsumibles()
	{
		panelConsumibles.SetActive (false);
		UpdatePowerUps ();

		HighlightPowerUpImpulse ();
		HighlightPowerUpShield ();

		EnablePauseBtt ();
		GameAttribute.gameAttribute.Resume ();
	}

	public bool IsPanelConsumibles()
	{
		return panelConsumibles.activeInHierarchy;
	}

	/// <summary>
	/// Refreshes all three consumable rows; the full multiply row is handled elsewhere in the
	/// class.
	/// </summary>
	private void UpdatePanelConsumibles()
	{
		UpdatePanelConsumiblesImpulse ();
		UpdatePanelConsumiblesShield ();
		UpdatePanelConsumiblesFullMultiply ();
	}
	
	/// <summary>
	/// True only when impulse, shield and full multiply are all in use.
	/// </summary>
	private bool allConsumiblesUsed()
	{
		return ShopCharacter.instance.IsUsingImpulse() && ShopCharacter.instance.IsUsingShield() && ShopCharacter.instance.IsUsingFullMultiply();
	}

	/// <summary>
	/// Resets each row to the unused look, fills used counts and prices, then refreshes the rows.
	/// </summary>
	private void StartPanelConsumibles()
	{
		for (int i = 0; i < consumibleBackgrounds.Length; i++) {
			consumibleBackgrounds[i].color = consumibleNormalColor;
		}
		
		foreach (GUIRotation g in consumibleUsedEffect1) {
			g.enabled = false;
		}
		foreach (GUIRotation g in consumibleUsedEffect2) {
			g.enabled = false;
		}
		foreach (GUIRotation g in consumibleUsedEffect3) {
			g.enabled = false;
		}

		consumibleUsed1.text = string.Empty + GameController.Instance.raceTapTurbo;
		consumibleUsed2.text = string.Empty + GameController.Instance.raceShieldHits;
		// The race multiplier is shown minus one, e.g. 3 shows "2".
		consumibleUsed3.text = string.Empty + (GameController.Instance.raceMultiplyValue - 1);
		
		consumiblePrice1.text = string.Empty + ShopCharacter.Instance.impulse.price;
		consumiblePrice2.text = string.Empty + ShopCharacter.Instance.shield.price;
		consumiblePrice3.text = string.Empty + ShopCharacter.Instance.fullMultiply.price;
		
		UpdatePanelConsumibles ();
	}

	private void UpdatePanelConsumiblesImpulse()
	{
		// An impulse in use marks row 0 with the used colour, starts its rotation effects and
		// refreshes its count.
		if (ShopCharacter.instance.IsUsingImpulse()) {
			consumibleBackgrounds[0].color = consumibleUsedColor;
			foreach (GUIRotation g in consumibleUsedEffect1) {
				g.enabled = true;
			}
			consumibleUsed1.text = string.Empty + GameController.Instance.raceTapTurbo.ToString();
		}

		// The use button is disabled once the race tap turbo count equals the nitro level saved
		// for the selected car, or when none are owned.
		if (GameController.Instance.raceTapTurbo == GameData.LoadNitroLevel (ShopCharacter.instance.GetSelectedCar ()) || ShopCharacter.Instance.GetImpulsesOwned() == 0) {
			useConsumibleBtt1.isEnabled = false;
		} else {
			useConsumibleBtt1.isEnabled = true;
		}
		
		// Owned count goes through the ownText format, and the backing colour switches when the
		// count is zero.
		consumibleOwned1.text = string.Empty + string.Format (ownText, ShopCharacter.Instance.GetImpulsesOwned ().ToString ());
		
		if (ShopCharacter.Instance.GetImpulsesOwned () == 0) {
			consumibleOwnedBack1.color = noMoreConsumiblesOwnedColor;
		} else {
			consumibleOwnedBack1.color = consumiblesOwnedColor;
		}

		consTotalCoins.text = string.Empty + GameData.LoadCoin();
	}
	
	private void UpdatePanelConsumiblesShield()
	{
		// Same as the impulse row for row 1, using shield hits.
		if (ShopCharacter.instance.IsUsingShield()) {
			consumibleBackgrounds[1].color = consumibleUsedColor;
			foreach (GUIRotation g in consumibleUsedEffect2) {
				g.enabled = true;
			}
			consumibleUsed2.text = string.Empty + GameController.Instance.raceShieldHits.ToString();
		}

		// Disabled when shield hits equal the saved shield level for the selected car, or when no
		// shields are owned.
		if (GameController.Instance.raceShieldHits == GameData.LoadShieldLevel (ShopCharacter.instance.GetSelectedCar ()) || ShopCharacter.Instance.GetShieldsOwned() == 0) {
			useConsumibleBtt2.isEnabled = false;
		} else {
			useConsumibleBtt2.isEnabled = true;
		}
		
		consumibleOwned2.text = string.Empty + string.Format (ownText, ShopCharacter.Instance.GetShieldsOwned().ToString());
		
		if (ShopCharacter.Instance.GetShieldsOwned () == 0) {
			consumibleOwnedBack2.color = noMoreConsumiblesOwnedColor;
		} else {
			consumibleOwnedBack2.color = consumiblesOwnedColor;
		}
		
		consTotalCoins.text = string.Empty + GameData.LoadCoin();
	}
}
