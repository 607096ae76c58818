/*
 * Drives the player's visual effects. Start caches each effect's particle duration and hides it,
 * and gameplay then calls Enable/Disable pairs. One-shot effects (coins, bills, crashes, items,
 * ramp falls, start nitro) are shown, optionally moved, and hidden by a coroutine after their
 * cached duration. Nitro, magnet and shields stay on until their Disable call; nitro and magnet
 * switch particle emission rather than the object. Crash effects keep one timer per crash type, so
 * a repeated crash of the same type restarts cleanly.
 */
using UnityEngine;
using System.Collections;

public class ParticlesSystem : MonoBehaviour {
	public GameObject startNitro;
	public GameObject nitro;
	public GameObject crash;
	public GameObject crashText; 
	public GameObject crashSideCar;
	public GameObject crashSideCarText;
	public GameObject crashNitro;
	public GameObject crashNitroText;
	public GameObject coin;
	public GameObject bill;
	public GameObject billFall;
	public GameObject item;
	public GameObject fallRamp;

	public GameObject derrapeInicial;

	public GameObject shield;

	public GameObject coinBag;
	public GameObject enemyHitGetCoins;
	public GameObject enemyXLHitGetCoins;
	public GameObject coinEnemy;
	public GameObject brokenShield;
	public GameObject temporaryShield;

	public ParticleSystem magnet;

	/// <summary>
	/// coinY, billY and coinBagY are added to the y of the world position passed to the matching
	/// Enable method. coinPosRamp is a local position used instead while on a ramp.
	/// </summary>
	public float coinY = 0.1f;
	public Vector3 coinPosRamp = new Vector3(0f, 0f, 1.1f);
	public float billY = 0.4f;
	public float billFallY = 0.4f;
	/// <summary>
	/// Added to z, not y, in EnableItem.
	/// </summary>
	public float itemY = 1.5f;
	public float coinBagY = 0.4f;

	/// <summary>
	/// Local offsets for effects when the obstacle is to the right of the player. For obstacles on
	/// the left, x is negated: (0.5, 0, 1) becomes (-0.5, 0, 1).
	/// </summary>
	public Vector3 crashSidePos;
	public Vector3 crashPosText;
	public Vector3 crashSideCarPos;
	public Vector3 crashSideCarPosText;
	public Vector3 crashNitroPos;
	public Vector3 crashFrontPos;

	/// <summary>
	/// Set once in InitParticles from each effect's ParticleSystem.duration. An unassigned effect
	/// keeps 0. Each Disable coroutine waits the matching value in seconds.
	/// </summary>
	private float startNitroDuration;
	private float crashDuration;
	private float crashSideCarDuration;
	private float crashNitroDuration;
	private float coinDuration;
	private float billDuration;
	private float billFallDuration;
	private float itemDuration;
	private float fallRampDuration;
	private float derrapeInicialDuration;
	private float coinBagDuration;
	private float enemyHitGetCoinsDuration;
	private float enemyXLHitGetCoinsDuration;
	private float coinEnemyDuration;
	// The running DisableCrash of each crash type, so a restart stops only its own timer.
	private Coroutine[] crashTimers = new Coroutine[3];

	/// <summary>
	/// Every ParticleSystem returned by GetComponentsInChildren on nitro, plus the nitro root's own
	/// system in the final slot. EnableNitro and DisableNitro toggle them all together.
	/// </summary>
	private ParticleSystem[] nitroParticles;

	/// <summary>
	/// When set, this class never activates or deactivates shield or temporaryShield, so they keep
	/// their scene state.
	/// </summary>
	public bool alwaysShowTemporaryShield;

	/// <summary>
	/// The cached durations and nitroParticles come from here. The nitro methods need this to have
	/// run first.
	/// </summary>
	void Start () {
		InitParticles ();
	}

	/// <summary>
	/// Each assigned effect must carry a ParticleSystem. Its duration is cached and the effect
	/// starts hidden, while null slots are skipped.
	/// </summary>
	private void InitParticles() {
		if (startNitro != null) {
			startNitroDuration = startNitro.GetComponent<ParticleSystem>().duration;
			startNitro.SetActive(false);
		}
		
		if (nitro != null) {
			ParticleSystem[] nitroChildrenPar = nitro.GetComponentsInChildren<ParticleSystem>();
			// One extra slot for the root system, filled after the loop.
			nitroParticles = new ParticleSystem[nitroChildrenPar.Length + 1];
			for (int i = 0; i < nitroChildrenPar.Length; i++) {
				ParticleSystem par = nitroChildrenPar[i];
				// Only emission is switched off; nitro itself stays active, so EnableNitro just
				// turns emission back on.
				par.enableEmission = false;
				nitroParticles[i] = par;
			}
			// The root's emission is not cleared here, only the systems returned by the loop.
			nitroParticles[nitroParticles.Length - 1] = nitro.GetComponent<ParticleSystem>();
		}

		if (crash != null) {
			crashDuration = crash.GetComponent<ParticleSystem>().duration;
			crash.SetActive (false);
		}

		if (crashSideCar != null) {
			crashSideCarDuration = crashSideCar.GetComponent<ParticleSystem>().duration;
			crashSideCar.SetActive (false);
		}

		if (crashNitro != null) {
			crashNitroDuration = crashNitro.GetComponent<ParticleSystem>().duration;
			crashNitro.SetActive (false);
		}

		if (coin != null) {
			coinDuration = coin.GetComponent<ParticleSystem> ().duration;
			coin.SetActive (false);
		}

		if (bill != null) {
			billDuration = bill.GetComponent<ParticleSystem> ().duration;
			bill.SetActive (false);
		}

		if (billFall != null) {
			billFallDuration = billFall.GetComponent<ParticleSystem> ().duration;
			billFall.SetActive (false);
		}

		if (item != null) {
			itemDuration = item.GetComponent<ParticleSystem>().duration;
			item.SetActive(false);
		}

		if (fallRamp != null) {
			fallRampDuration = fallRamp.GetComponent<ParticleSystem> ().duration;
			fallRamp.SetActive (false);
		}

		if (derrapeInicial != null) {
			derrapeInicialDuration = derrapeInicial.GetComponent<ParticleSystem> ().duration;
			derrapeInicial.SetActive(false);
		}

		// Shields are hidden at start only when alwaysShowTemporaryShield is off.
		if (shield != null && !alwaysShowTemporaryShield)
			shield.SetActive(false);

		if (coinBag != null) {
			coinBagDuration = coinBag.GetComponent<ParticleSystem> ().duration;
			coinBag.SetActive (false);
		}

		if (enemyHitGetCoins != null) {
			enemyHitGetCoinsDuration = enemyHitGetCoins.GetComponent<ParticleSystem> ().duration;
			enemyHitGetCoins.SetActive (false);
		}

		if (enemyXLHitGetCoins != null) {
			enemyXLHitGetCoinsDuration = enemyXLHitGetCoins.GetComponent<ParticleSystem> ().duration;
			enemyXLHitGetCoins.SetActive (false);
		}

		if(coinEnemy != null){
			coinEnemyDuration = coinEnemy.GetComponent<ParticleSystem> ().duration;
			coinEnemy.SetActive (false);
		}

		if (brokenShield != null)
			brokenShield.SetActive (false);
		if (temporaryShield != null && !alwaysShowTemporaryShield)
			temporaryShield.SetActive (false);

		// The magnet object is never deactivated anywhere in this class; only its emission is
		// toggled.
		if (magnet != null)
			magnet.enableEmission = false;
	}

	/// <summary>
	/// Hides every effect at once. Running Disable coroutines are not stopped and will still hide
	/// their effect later. Unlike DisableNitro, this deactivates the nitro object itself.
	/// </summary>
	public void DisableAll() {
		if (startNitro != null)
			startNitro.SetActive(false);
		if (nitro != null)
			nitro.SetActive(false);
		if (crashSideCar != null)
			crashSideCar.SetActive(false);
		if (crashNitro != null)
			crashNitro.SetActive(false);
		if (crash != null)
			crash.SetActive(false);
		if (coin != null)
			coin.SetActive(false);
		if (bill != null)
			bill.SetActive(false);
		if (billFall != null)
			billFall.SetActive(false);
		if (item != null)
			item.SetActive(false);
		if (fallRamp != null)
			fallRamp.SetActive(false);
		if (derrapeInicial != null)
			derrapeInicial.SetActive(false);
		if (shield != null && !alwaysShowTemporaryShield)
			shield.SetActive(false);
		if (coinBag != null)
			coinBag.SetActive(false);
		if (enemyHitGetCoins != null)
			enemyHitGetCoins.SetActive (false);
		if (enemyXLHitGetCoins != null)
			enemyXLHitGetCoins.SetActive (false);
		if (coinEnemy != null)
			coinEnemy.SetActive (false);
		if (brokenShield != null)
			brokenShield.SetActive (false);
		if (temporaryShield != null && !alwaysShowTemporaryShield)
			temporaryShield.SetActive (false);
		if (magnet != null)
			magnet.enableEmission = false;
	}

	public void EnableStartNitro () {
	if (startNitro != null) {
			startNitro.SetActive (true);
			StartCoroutine (DisableStartNitro ());
		}
	}

	/// <summary>
	/// Pattern shared by every Disable coroutine. If the game is paused (timeScale 0), it waits for
	/// a fixed update. It then waits the cached duration in scaled time, waits again if paused, and
	/// hides the effect.
	/// </summary>
	public IEnumerator DisableStartNitro() {
		if (startNitro != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (startNitroDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			startNitro.SetActive (false);
		}
	}

	public void EnableNitro () {
		if (nitro != null) {
			nitro.SetActive (true);
			// Reactivates nitro in case DisableAll hid it, then turns emission on for every cached
			// system.
			foreach (ParticleSystem p in nitroParticles) {
				p.enableEmission = true;
			}
		}
	}

	/// <summary>
	/// Pause and Play use their default of including children, so the whole nitro hierarchy follows
	/// the root. nitro must be assigned.
	/// </summary>
	public void PauseNitro() {
		nitro.GetComponent<ParticleSystem> ().Pause ();
	}

	public void ResumeNitro() {
		nitro.GetComponent<ParticleSystem> ().Play();
	}

	/// <summary>
	/// Stops new particles but leaves the object active, so particles already emitted play out.
	/// </summary>
	public void DisableNitro () {
		if (nitro != null) {
			foreach (ParticleSystem p in nitroParticles) {
				p.enableEmission = false;
			}
		}
	}

	/// <summary>
	/// The first cached system stands for all of them, since they are always toggled together. The
	/// array has at least one entry whenever nitro was assigned at Start.
	/// </summary>
	public bool IsNitroActive() {
		return nitroParticles[0].enableEmission;
	}

	/// <summary>
	/// Shows the shield and hides the broken-shield effect. DisableShield does the reverse, so
	/// brokenShield appears when the shield is lost.
	/// </summary>
	public void EnableShield() {
		if (shield != null && !alwaysShowTemporaryShield)
			shield.SetActive(true);
		if (brokenShield != null)
			brokenShield.SetActive (false);
	}

	public void DisableShield() {
		if (shield != null && !alwaysShowTemporaryShield)
			shield.SetActive(false);
		if (brokenShield != null)
			brokenShield.SetActive (true);
	}

	public void EnableTemporaryShield() {
		if (temporaryShield != null && !alwaysShowTemporaryShield)
			temporaryShield.SetActive (true);
	}

	public void DisableTemporaryShield() {
		if (temporaryShield != null && !alwaysShowTemporaryShield)
			temporaryShield.SetActive (false);
	}

	public void EnableMagnet() {
		if (magnet != null)
			magnet.enableEmission = true;
	}
	public void DisableMagnet() {
		if (magnet != null)
			magnet.enableEmission = false;
	}

	/// <summary>
	/// Picks exactly one crash effect by priority: nitro first, then a side crash with a car, then
	/// the generic crash. The resulting crashType 0, 1 or 2 indexes crashTimers and selects the
	/// branch in DisableCrash.
	/// </summary>
	public void EnableCrash (Vector3 obstaclePos, bool isFrontCrash, bool isCrashSideWithCar, bool isNitroActive) {
		int crashType;
		if (isNitroActive) {
			crashType = 0;
			if (crashNitro != null) {
				// Restarting an effect that is still visible: its running timer is stopped first
				// so it cannot hide the new burst early; the other crash types keep theirs.
				if (crashNitro.activeSelf) {
					StopCoroutine (crashTimers[crashType]);
					crashNitro.SetActive (false);
				}
				crashNitro.SetActive (true);
				crashNitro.transform.localPosition = crashNitroPos;
			}
		} else if (isCrashSideWithCar) {
			crashType = 1;
			if (crashSideCar != null) {
				if (crashSideCar.activeSelf) {
					StopCoroutine (crashTimers[crashType]);
					crashSideCar.SetActive (false);
				}
				crashSideCar.SetActive (true);
				// The side comes from comparing the obstacle's x with this object's local x. An
				// obstacle at x 2 with the player at 0 uses crashSideCarPos; at -2 it uses the
				// mirrored offset. At equal x, the previous position is kept.
				if (obstaclePos.x > this.transform.localPosition.x) {
					crashSideCar.transform.localPosition = crashSideCarPos;
					if (crashSideCarText != null)
						crashSideCarText.transform.localPosition = crashSideCarPosText;
				} else if (obstaclePos.x < this.transform.localPosition.x) {
					crashSideCar.transform.localPosition = new Vector3 (-crashSideCarPos.x, crashSideCarPos.y, crashSideCarPos.z);
					if (crashSideCarText != null)
						crashSideCarText.transform.localPosition = new Vector3 (-crashSideCarPosText.x, crashSideCarPosText.y, crashSideCarPosText.z);
				}
			}
		} else {
			crashType = 2;
			if (crash != null) {
				if (crash.activeSelf) {
					StopCoroutine (crashTimers[crashType]);
					crash.SetActive (false);
				}
				crash.SetActive (true);
				// A front crash skips the side test and leaves crashText where it was.
				if (isFrontCrash) {
					crash.transform.localPosition = crashFrontPos;
				} else if (obstaclePos.x > this.transform.localPosition.x) {
					crash.transform.localPosition = crashSidePos;
					if (crashText != null)
						crashText.transform.localPosition = crashPosText;
				} else if (obstaclePos.x < this.transform.localPosition.x) {
					crash.transform.localPosition = new Vector3 (-crashSidePos.x, crashSidePos.y, crashSidePos.z);
					if (crashText != null)
						crashText.transform.localPosition = new Vector3 (-crashPosText.x, crashPosText.y, crashPosText.z);
				}
			}
		}
		// The handle is stored so the next crash of the same type can stop this timer. A timer
		// starts even when the chosen effect is unassigned.
		crashTimers[crashType] = StartCoroutine ("DisableCrash", crashType);
	}

	/// <summary>
	/// Same timing as the other Disable coroutines, using the duration of the given crash type. Any
	/// value other than 0 or 1 is handled as the generic crash.
	/// </summary>
	public IEnumerator DisableCrash(int crashType) {
		if (crashType == 0) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashNitroDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crashNitro != null) 
				crashNitro.SetActive (false);
		} else if (crashType == 1) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashSideCarDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crashSideCar != null)
				crashSideCar.SetActive (false);
		} else {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (crashDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			if (crash != null)
				crash.SetActive (false);
		}
	}
	
	/// <summary>
	/// On a ramp, the coin goes to the fixed local offset coinPosRamp. Otherwise it goes to pos
	/// raised by coinY, so (1, 0, 5) becomes (1, 0.1, 5) with the default offset. Needs a
	/// Controller on this object.
	/// </summary>
	public void EnableCoin (Vector3 pos) {
		if (coin != null) {
			if (gameObject.GetComponent<Controller> ().IsRamp ()) {
				coin.transform.localPosition = coinPosRamp;
			} else {
				coin.transform.position = new Vector3 (pos.x, pos.y + coinY, pos.z);
			}
			coin.SetActive (true);
			StartCoroutine (DisableCoin ());
		}
	}
	
	public IEnumerator DisableCoin() {
		if (coin != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (coinDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			coin.SetActive (false);
		}
	}

	/// <summary>
	/// Placed at pos raised by coinBagY: (2, 1, 8) becomes (2, 1.4, 8) with the default offset.
	/// </summary>
	public void EnableCoinBag (Vector3 pos) {
		if (coinBag != null) {
			coinBag.transform.position = new Vector3 (pos.x, pos.y + coinBagY, pos.z);
			coinBag.SetActive (true);
			StartCoroutine (DisableCoinBag ());
		}
	}
	
	public IEnumerator DisableCoinBag() {
		if (coinBag != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (coinBagDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			coinBag.SetActive (false);
		}
	}

	/// <summary>
	/// No position is set; the effect plays wherever it already sits.
	/// </summary>
	public void EnableEnemyHitGetCoins () {
		if (enemyHitGetCoins != null) {
			enemyHitGetCoins.SetActive (true);
			StartCoroutine (DisableEnemyHitGetCoins ());
		}
	}
	
	public IEnumerator DisableEnemyHitGetCoins() {
		if (enemyHitGetCoins != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (enemyHitGetCoinsDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			enemyHitGetCoins.SetActive (false);
		}
	}

	/// <summary>
	/// Same as EnableEnemyHitGetCoins, for the larger hit effect, with its own cached duration.
	/// </summary>
	public void EnableEnemyXLHitGetCoins () {
		if (enemyXLHitGetCoins != null) {
			enemyXLHitGetCoins.SetActive (true);
			StartCoroutine (DisableEnemyXLHitGetCoins ());
		}
	}
	
	public IEnumerator DisableEnemyXLHitGetCoins() {
		if (enemyXLHitGetCoins != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (enemyXLHitGetCoinsDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			enemyXLHitGetCoins.SetActive (false);
		}
	}

	/// <summary>
	/// Placed exactly at pos, with no height offset.
	/// </summary>
	public void EnableCoinEnemy(Vector3 pos){
		if (coinEnemy != null) {
			coinEnemy.transform.position = new Vector3 (pos.x, pos.y, pos.z);
			coinEnemy.SetActive (true);
			StartCoroutine (DisableCoinEnemy ());
		}
	}

	public IEnumerator DisableCoinEnemy() {
		if (coinEnemy != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (coinEnemyDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			coinEnemy.SetActive (false);
		}
	}
	
	/// <summary>
	/// Placed at pos raised by billY, 0.4 by default.
	/// </summary>
	public void EnableBill (Vector3 pos) {
		if (bill != null) {
			bill.transform.position = new Vector3 (pos.x, pos.y + billY, pos.z);
			bill.SetActive (true);
			StartCoroutine (DisableBill ());
		}
	}
	
	public IEnumerator DisableBill() {
		if (bill != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (billDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			bill.SetActive (false);
		}
	}

	/// <summary>
	/// Shown at its current position, which is never moved.
	/// </summary>
	public void EnableBillFall () {
		if (billFall != null) {
			billFall.SetActive (true);
			StartCoroutine (DisableBillFall ());
		}
	}
	
	public IEnumerator DisableBillFall() {
		if (billFall != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (billFallDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			billFall.SetActive (false);
		}
	}

	/// <summary>
	/// Keeps the item effect's current height and moves it itemY ahead on z. With the default, pos
	/// (1, 0, 10) gives x 1 and z 11.5.
	/// </summary>
	public void EnableItem(Vector3 pos) {
		if (item != null) {
			item.transform.position = new Vector3 (pos.x, item.transform.position.y, pos.z + itemY);
			item.SetActive(true);
			StartCoroutine(DisableItem());
		}
	}
	
	public IEnumerator DisableItem() {
		if (item != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds(itemDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			item.SetActive(false);
		}
	}
	
	/// <summary>
	/// Shown in place for its cached duration.
	/// </summary>
	public void EnableFallRamp() {
		if (fallRamp != null) {
			fallRamp.SetActive (true);
			StartCoroutine (DisableFallRamp ());
		}
	}
	
	public IEnumerator DisableFallRamp() {
		if (fallRamp != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (fallRampDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			fallRamp.SetActive (false);
		}
	}

	/// <summary>
	/// Shown in place and hidden after derrapeInicialDuration, like the other timed effects.
	/// </summary>
	public void EnableDerrapeInicial() {
		if (derrapeInicial != null) {
			derrapeInicial.SetActive(true);
			StartCoroutine(DisableDerrapeInicial());
		}
	}
	
	public IEnumerator DisableDerrapeInicial() {
		if (derrapeInicial != null) {
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			yield return new WaitForSeconds (derrapeInicialDuration);
			if (Time.timeScale == 0) {
				yield return new WaitForFixedUpdate();
			}
			derrapeInicial.SetActive(false);
		}
	}
}
