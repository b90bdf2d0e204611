/*
 * Runs the whole tutorial as one Start coroutine. It hides the ring waypoints and waits until
 * ConnectAndJoinTutorial reports started, then injects dependencies. It spawns a player car and a
 * bot car locally with hand-allocated Photon view ids. The steps then run in a fixed order:
 * accelerate, drive through the rings, watch the bot take a barrel, target and kill the bot, pick
 * up the cube it drops, and finally a finish message box. State is shared through
 * missionStepIndex, which advances with each ShowStep, and through currentCube, which SpawnCube
 * overwrites and the last wait reads.
 */
using System.Collections;
using System.Collections.Generic;
using DraviBex.SharedLogic.Modules;
using DraviBex.Utils;
using DraviBex.UI;
using DraviBex.Localization;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using TestPlugins.DesertWars.Protobuff;
using EVP;
using DraviBex;

namespace DesertWars
{
	public class TutorialGameMode : MonoBehaviour
	{
		/// <summary>
		/// These [Dependency] fields are only filled by BuildUp after the joiner has started, so
		/// the ring setup before that must not use them.
		/// </summary>
		[Dependency]
		CarsModule _carsModule;

		[Dependency]
		Gui _gui;

		[Dependency]
		LocalizationData _localizationData;

		[Dependency]
		SpritesDatabase _spritesDatabase;

		[Dependency]
		DefinitionsContainer _definitionsContainer;

		public Transform playerStawnPoint;
		public Transform botStawnPoint;
		public Transform cubeSpawnPoint;
		public Transform waypointsPath;
		public GameObject[] bubbles;
		public AnimationClip botCubePickup;

		/// <summary>
		/// Rings are ordered by their child index under waypointsPath, and the player must pass
		/// them in that order.
		/// </summary>
		Trigger[] waypoints;

		string cubePrefabName = "pickable_barrel";
		int missionStepIndex;
		int currentWaypointIndex;

		GameObject carGo;
		GameObject botGo;
		/// <summary>
		/// The most recently spawned cube. The bot's death spawns a new one here, and the final
		/// pickup wait depends on that.
		/// </summary>
		PickupItem currentCube;

		string steerAxis = "Horizontal";
		string throttleAndBrakeAxis = "Vertical";

		IEnumerator Start ()
		{
			foreach (var bubble in bubbles)
			{
				bubble.SetActive (false);
			}
			GameStatistics.OnTutorialStatStep ("Started");
			// Captured by every ring's OnEnter handler, set when the player's hit box enters a
			// ring, and reset after each ring is counted.
			var currentWaypointPassed = false;
			waypoints = new Trigger[waypointsPath.childCount];

			for (int i = 0; i < waypoints.Length; i++)
			{
				waypoints [i] = waypointsPath.GetChild (i).GetComponent<Trigger> ();
				waypoints [i].gameObject.SetActive (false);
				waypoints [i].OnEnter += (c) =>
				{
					// Only the player's hitBox collider counts, so other colliders on the car or
					// on the bot cannot pass a ring.
					if (CarScript.Player != null)
						if (CarScript.Player.damageable.hitBox == c)
							currentWaypointPassed = true;
				};
			}
			waypoints [0].gameObject.SetActive (true);

			var joiner = GetComponent<ConnectAndJoinTutorial> ();
			// Polls once per frame until the connection helper signals that the tutorial session
			// has started.
			while (!joiner.started)
				yield return null;

			ContainerHolder.Container.BuildUp (this);

			var gui = ContainerHolder.Container.Resolve<Gui> ();
			var hud = gui.Show<HUD> (GuiScreenType.HUD, false);
			var carState = new CarState()
			{
				CarId = "TutorialSedan",
				UpgradeId = "TutorialSedan_1",
				MainWeaponId = "Vulcan",
				MainWeaponUpgradeId = "Vulcan_1",
			};

			// The cars are created with Resources.Load rather than a network instantiate, so the
			// view's owner and id are assigned to the local player by hand.
			carGo = Instantiate(Resources.Load("Car")) as GameObject;
			var view = carGo.GetComponent<PhotonView>();
			view.ownerId = PhotonNetwork.player.ID;
			view.viewID = PhotonNetwork.AllocateViewID();
			var car = carGo.GetComponent<CarScript>();
			car.SpawnCar(carState, Team.Blue, 0, false);
			var playerVehicleController = carGo.GetComponent<VehicleController>();
			var carRestore = carGo.GetComponent<CarRestoreScript> ();
			// Automatic restore is turned off, but restore points are still stored with
			// StorePosition as the tutorial moves forward.
			carRestore.enabled = false;
			carGo.transform.position = playerStawnPoint.position;
			carGo.transform.rotation = playerStawnPoint.rotation;
			// The car is kept inactive until the HUD screens exist, and is activated again further
			// down.
			carGo.SetActive(false);

			botGo = Instantiate(Resources.Load("Car")) as GameObject;
			view = botGo.GetComponent<PhotonView>();
			view.ownerId = PhotonNetwork.player.ID;
			view.viewID = PhotonNetwork.AllocateViewID();
			var botCarState = new CarState()
			{
				CarId = "Golf",
				UpgradeId = "TutorialGolf_1",
				MainWeaponId = "Vulcan",
				MainWeaponUpgradeId = "Vulcan_1",
			};
			var botCar = botGo.GetComponent<CarScript>();
			botCar.SpawnCar(botCarState, Team.Red, 0, true);
			botCar.transform.position = botStawnPoint.position;
			botCar.transform.rotation = botStawnPoint.rotation;
			// When the bot dies, a cube is spawned at its position with the default impulse, and
			// that cube replaces currentCube.
			botCar.damageable.OnDestroyObject += () => 
			{
				Destroy (botCar.gameObject);
			};
			botCar.damageable.OnDeath += (i) =>
			{
				SpawnCube (botGo.transform.position);
			};

			var botBrain = botCar.GetComponent<BotBrain>();
			// BotBrain may not be on the car right away, so the code polls each frame until it
			// appears and then disables it, which keeps the bot idle until it is scripted.
			while (botBrain == null)
			{
				botBrain = botCar.GetComponent<BotBrain>();
				yield return null;
			}
			botBrain.enabled = false;
			var targetSelector = botCar.GetComponentInChildren<TargetSelector> ();
			targetSelector.enabled = false;
			var vehiclePath = botCar.GetComponentInChildren<VehiclePath> ();
			vehiclePath.enabled = false;
			botGo.SetActive (false);

			var missionHud = _gui.Show<TutorialMissionHud> (GuiScreenType.MapTime);
			missionHud.gameObject.SetActive (false);
			hud.gameObject.SetActive (false);

			carGo.SetActive (true);

			// Same polling for the player's TargetSelector. It stays disabled so the player cannot
			// target anything before the shooting step.
			TargetSelector carTargetSelector = null;
			while (carTargetSelector == null)
			{
				carTargetSelector = carGo.GetComponentInChildren<TargetSelector> ();
				yield return null;
			}
			carTargetSelector.enabled = false;

			yield return new WaitForSeconds (1f);

			missionHud.gameObject.SetActive (true);
			hud.gameObject.SetActive (true);

			// Hides the HUD parts the early steps do not use; they are switched back on one by one
			// later.
			var skirmishPanel = hud.gameObject.FindInChildren ("SkirmishPanel");
			skirmishPanel.SetActive (false);
			var shootingArea = TagRegistry.GetObjectByTag ("HudLabels");
			shootingArea.SetActive (false);
			hud.statsButton.SetActive (false);
			hud.scoresGroup.SetActive (false);
			hud._barrelCounter.SetActive (false);
			hud._healthBarGroup.SetActive (false);

			var playerInput = carGo.GetComponent<VehicleStandardInput> ();

			ActivateWaypoint (currentWaypointIndex);

			// Step 1 - Accelerate
			{
				var button = hud._movementButtons.transform.Find ("Accelerator");
				missionHud.ShowStep (missionStepIndex++, button);

				playerInput.enabled = false;
				// Clamp01 means only forward throttle ends the wait. For example, an axis of -1
				// clamps to 0 and the loop goes on, while 0.3 exits. Until then the car is held
				// with full brake.
				while (Mathf.Clamp01 (CrossPlatformInputManager.GetAxis (throttleAndBrakeAxis)) == 0f)
				{
					playerVehicleController.throttleInput = 0f;
					playerVehicleController.brakeInput = 1f;
					yield return null;
				}
			}
			playerInput.enabled = true;
			missionHud.HideAll ();
			// Stores a first restore point at the start position before the rings begin.
			carRestore.StorePosition (carGo.transform.position, carGo.transform.rotation);

			while (currentWaypointIndex < waypoints.Length)
			{
				ActivateWaypoint (currentWaypointIndex);
				// Step 2 - Drive through rings
				if (currentWaypointIndex == 1)
				{
					{
						var button = hud._movementButtons.transform.Find ("Left");
						missionHud.ShowStep (missionStepIndex++, button);
					}
					// At ring 1, time slows until any steering input. Each frame moves timeScale
					// toward 0 by the unscaled delta. With a delta of 0.016, 1 becomes 0.984, and
					// after about 143 frames it reaches the 0.1 floor set below.
					while (CrossPlatformInputManager.GetAxis (steerAxis) == 0f)
					{
						if (Time.timeScale > 0.1f)
						{
							Time.timeScale = Mathf.Lerp(Time.timeScale, 0f, Time.unscaledDeltaTime);
						}
						if (Time.timeScale < 0.1f)
						{
							Time.timeScale = 0.1f;
						}
						yield return null;
					}
					// Ramps time back up by the unscaled delta each frame, capped at 1. From 0.1
					// with a delta of 0.016, this takes about 57 frames.
					while (Time.timeScale < 1f)
					{
						Time.timeScale += Mathf.Clamp01 (Time.unscaledDeltaTime);
						Time.timeScale = Mathf.Clamp01(Time.timeScale);
						yield return null;
					}
					missionHud.ShowStep (missionStepIndex++, null);
				}

				while (!currentWaypointPassed)
					yield return null;

				// The restore point uses the ring's rotation rather than the car's, so a restored
				// car faces along the course.
				carRestore.StorePosition (carGo.transform.position, waypoints[currentWaypointIndex].transform.rotation);
				currentWaypointIndex++;
				currentWaypointPassed = false;
			}
			// After the loop the index equals the ring count, so the last ring is hidden by direct
			// index.
			waypoints[waypoints.Length - 1].gameObject.SetActive(false);

			GameStatistics.OnTutorialStatStep ("Finished_Rings");
			missionHud.ShowStep (missionStepIndex++, null);

			botGo.SetActive (true);
			hud.scoresGroup.SetActive (true);
			hud._barrelCounter.SetActive (true);
			// Preset scores: player 9 barrels, Blue 9, Red 0. They become 10 and 1 as the steps
			// below finish.
			hud.SetPlayerBarrels (9);
			hud.SetPoints (Team.Blue, 9);
			hud.SetPoints (Team.Red, 0);

			var carUpgradeDef = car._upgradeDef;
			var carDef = _definitionsContainer.Defs.CarDefDict [carUpgradeDef.ItemId];
			hud._playerTeamCubes [0].text = "9";
			// The sprite name is "hud_" followed by the car definition's Icon value.
			hud._playerTeamIcons [0].sprite = _spritesDatabase.GetSprite ("hud_" + carDef.Icon);

			var botCarUpgradeDef = botCar._upgradeDef;
			var botCarDef = _definitionsContainer.Defs.CarDefDict [botCarUpgradeDef.ItemId];
			hud._enemyTeamCubes [0].text = "0";
			hud._enemyTeamIcons [0].sprite = _spritesDatabase.GetSprite ("hud_" + botCarDef.Icon);

			// Step 3 - Collect bubble
			{
				// Points the camera at the bot as a secondary target so the player watches the
				// pickup.
				var camControllerGo = GameObject.FindGameObjectWithTag ("CameraController");
				var camController = camControllerGo.GetComponent<VehicleCameraController> ();
				camController.smoothFollow.secondaryTarget = botCar.damageable.hitBox.transform;
				camController.smoothFollow.secondaryTargetMode = CameraSmoothFollow.SecondaryTargetMode.FastAndWide;
				camController.smoothFollow.returnDamping = 8f;

				// Spawned without an impulse at the fixed spawn point, and it becomes currentCube.
				var cube = SpawnCube (cubeSpawnPoint.position, false);
				var botInput = botCar.GetComponentInChildren<VehicleBotInput> ();
				var botVehicle = botGo.GetComponent<VehicleController> ();
				botInput.enabled = false;
				playerInput.enabled = false;
				var botRigidbody = botGo.GetComponent<Rigidbody>();
				// The clip is marked legacy because the Animation component plays legacy clips.
				// The kinematic rigidbody lets the animation move the bot without physics pushing
				// back.
				var animation = botGo.AddComponent<Animation>();
				botCubePickup.legacy = true;
				animation.clip = botCubePickup;
				animation.AddClip(botCubePickup, "botCubePickup");
				animation.Play ("botCubePickup");
				botVehicle.throttleInput = 0f;
				botVehicle.brakeInput = 1f;
				botVehicle.handbrakeInput = 1f;
				botGo.GetComponent<Rigidbody> ().isKinematic = true;
				var timer = .5f;
				// For half a second, and then until the cube is picked up, the player's car is
				// held braked and steered fully left.
				while (timer > 0)
				{
					playerVehicleController.throttleInput = 0f;
					playerVehicleController.brakeInput = 1f;
					playerVehicleController.steerInput = -1f;
					botVehicle.throttleInput = 0f;
					botVehicle.brakeInput = 1f;
					timer -= Time.deltaTime;
					yield return null;
				}
				while (!cube.isPickedUp)
				{
					playerVehicleController.steerInput = -1f;
					playerVehicleController.throttleInput = 0f;
					playerVehicleController.brakeInput = 1f;
					yield return null;
				}
				hud._enemyTeamCubes [0].text = "1";

				yield return new WaitForSeconds (2f);

				// The camera is released with a return damping of 8, and the damping is lowered to
				// 0.5 half a second later.
				camController.smoothFollow.secondaryTarget = null;
				camController.smoothFollow.secondaryTargetMode = CameraSmoothFollow.SecondaryTargetMode.SlowAndNarrow;
				hud.SetPoints (Team.Red, 1);
				playerInput.enabled = true;
				botVehicle.throttleInput = 0f;
				botVehicle.brakeInput = 1f;
				botInput.enabled = false;
				yield return new WaitForSeconds (.5f);
				camController.smoothFollow.returnDamping = .5f;
			}

			missionHud.ShowStep (missionStepIndex++, null);
			hud._healthBarGroup.SetActive (true);
			shootingArea.SetActive (true);
			carTargetSelector.enabled = true;
			var playerTargetSelector = carGo.GetComponentInChildren<TargetSelector> ();
			// Waits until targeting, now enabled, has picked a target.
			while (playerTargetSelector.targetCar == null)
			{
				yield return null;
			}
			// The bot is physical again so it can be hit and moved during the fight.
			botGo.GetComponent<Rigidbody> ().isKinematic = false;
			missionHud.ShowStep (missionStepIndex++, null);
			// Waits for the bot's death, whose OnDeath handler has already spawned the cube read
			// below.
			while (botCar.damageable.isAlive)
			{
				yield return null;
			}
			hud.SetPoints (Team.Red, 0);
			hud._enemyTeamCubes [0].text = "0";

			GameStatistics.OnTutorialStatStep ("Killed_Enemy");
			missionHud.ShowStep (missionStepIndex++, null);
			while (!currentCube.isPickedUp)
			{
				yield return null;
			}
			hud.SetPoints (Team.Blue, 10);
			hud.SetPlayerBarrels (10);

			GameStatistics.OnTutorialStatStep ("Collected_Cube");
			playerInput.enabled = false;
			{
				// Holds the player braked and steering left for 1.5 seconds before the finish
				// message appears.
				var timer = 1.5f;
				while (timer > 0)
				{
					playerVehicleController.throttleInput = 0f;
					playerVehicleController.brakeInput = 1f;
					playerVehicleController.steerInput = -1f;
					timer -= Time.deltaTime;
					yield return null;
				}
			}

			// The mission is marked finished before the message box is shown.
			DraviBex.SharedLogicClient.SharedLogicCommand.TutorialModule.SetTutorialMissionFinished();
			{
				var msgDef = new GenericMessageBoxDef();
				msgDef.Caption = _localizationData.Get ("tutorial_finished_title");
				msgDef.Description = _localizationData.Get ("tutorial_finished_message");
				msgDef.ButtonALabel = _localizationData.Get ("tutorial_finished_button");
				// The button restores the stats button, closes the tutorial screens, destroys both
				// cars, disconnects Photon and sets the next game mode to GrabPoints.
				msgDef.ButtonAAction = () =>
				{
					hud.statsButton.SetActive (true);
					_gui.Hide<HUD> ();
					_gui.Close<TutorialMissionHud> ();
					Destroy (carGo);
					Destroy (botGo);
					PhotonNetwork.Disconnect ();
					GameModePicker.GameMode = GameMode.GrabPoints;
					GameStatistics.OnTutorialStatStep ("To_Battle");
				};

				GenericMessageBoxScreen.Show (msgDef);
			}

			foreach (var bubble in bubbles)
			{
				bubble.SetActive (true);
			}
		}

		/// <summary>
		/// Hides every ring and then shows one, so only a single ring is visible at a time. The
		/// index must be within the array.
		/// </summary>
		void ActivateWaypoint (int waypointIndex)
		{
			for (int i = 0; i < waypoints.Length; i++)
			{
				waypoints [i].gameObject.SetActive (false);
			}
			waypoints [waypointIndex].gameObject.SetActive (true);
		}

		/// <summary>
		/// Creates the cube as a Photon scene object and also stores it in currentCube as a side
		/// effect, which the final pickup wait depends on.
		/// </summary>
		private PickupItem SpawnCube (Vector3 position, bool useImpulse = true)
		{
			var cubeGo = PhotonNetwork.InstantiateSceneObject (cubePrefabName, position, Quaternion.identity, 0, null);
			currentCube = cubeGo.GetComponent <PickupItem>();
			currentCube.Drop (position, true, false, useImpulse);
			return currentCube;
		}

		/// <summary>
		/// Closes both tutorial screens when this component is destroyed.
		/// </summary>
		private void OnDestroy ()
		{
			_gui.Close<TutorialMissionHud> ();
			_gui.Close<HUD> ();
		}
	}
}
