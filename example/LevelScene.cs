// The example host's level scene, "TrainScene", built as Unity would load it: the GameManager that starts the level,
// the player with its systems and cameras, the HUD canvases the player reads, post-processing, the AI director with
// its A* graph and a prefab for every NPC kind, one guard per difficulty group spawned from an NpcSpawn on a patrol
// route, objectives, dialogue, music, the mission report tracker, the menus and the train's mission script.
using System.Linq;
using Pathfinding;
using RootMotion.Dynamics;
using RootMotion.FinalIK;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the whole level in code, object by object, in the shape a loaded scene would have.
    /// Build first runs BuildLevel for the parts every level shares, then BuildTrain for this
    /// level's mission. BuildLevel sets the physics layers, then the GameManager, floor, player,
    /// HUD canvases, post-processing, AI director and the managers for objectives, dialogue and
    /// music. Later steps find objects that earlier ones made, so the order matters: the director
    /// looks up the PickedUpNpcManager that the player's gadgets add, and BuildTrain looks up the
    /// video tutorial canvas. The helpers Add, Child, Prefab and Clip make every GameObject, child
    /// transform, prefab and silent audio clip.
    /// </summary>
    public static class LevelScene
    {
        // The project's layers (Tags and Layers settings): the names src/ looks up, one for NPCs, one for mines, one
        // for the NPCs' proximity triggers and the puppets' layer, which the cage and the bag take.
        public const int PlayerLayer = 8, EnemyLayer = 9, FloorLayer = 10, VehicleLayer = 11, MineLayer = 12, ProximityLayer = 13,
            PuppetLayer = 18;

        /// <summary>
        /// BuildLevel must come first: BuildTrain calls FindObjectOfType for the
        /// VideoTutorialCanvas that BuildLevel's canvases create.
        /// </summary>
        public static void Build()
        {
            BuildLevel();
            BuildTrain();
        }

        /// <summary>What every level scene holds; each level adds its mission script and its own objects.</summary>
        public static void BuildLevel()
        {
            // Only layers 8 to 11 get names here; the mine, proximity and puppet layers are used
            // by number alone.
            LayerMask.SetLayerName(PlayerLayer, "Player");
            LayerMask.SetLayerName(EnemyLayer, "Enemy");
            LayerMask.SetLayerName(FloorLayer, "Floor");
            LayerMask.SetLayerName(VehicleLayer, "Vehicle");
            // The layer collision matrix: only the player sets off an NPC's proximity trigger, and a mine is not set off
            // by the floor or wall it is planted on.
            for (int layer = 0; layer < 32; layer++)
                if (layer != PlayerLayer) Physics.IgnoreLayerCollision(ProximityLayer, layer);
            // Layer 0 is Default, the layer every GameObject starts on, so the seats and any other
            // plain collider built with Add are on it.
            Physics.IgnoreLayerCollision(MineLayer, 0);
            Physics.IgnoreLayerCollision(MineLayer, FloorLayer);

            Menus.CreateInputSystem();
            Menus.CreateMenuManager();

            // The GameManager is created before the player and director so that their references
            // can be stored on it below.
            var game = Add<GameManager>("GameManager");
            // One entry for each of the three difficulties used again in BuildTrain, with the
            // multiplier falling from 1.5 on Easy through 1 to 0.75 on Hard.
            game.difficultySettings = new[]
            {
                new GameManager.DifficultySettings { difficulty = Difficulty.Easy, detectionTimeMultiplier = 1.5f },
                new GameManager.DifficultySettings { difficulty = Difficulty.Normal, detectionTimeMultiplier = 1f },
                new GameManager.DifficultySettings { difficulty = Difficulty.Hard, detectionTimeMultiplier = 0.75f },
            };

            // Centred at y -0.52 with height 1, the floor's top sits at -0.02, just under the
            // origin; its 90 m depth centred on z -5 spans z 40 to -50, which covers the A* nodes
            // up to z 20 and the hiding place at z -48.
            var floor = Add<BoxCollider>("Floor", null, new Vector3(0, -0.52f, -5));
            floor.size = new Vector3(60, 1, 90);
            // The floor goes on FloorLayer because the player's ground check and the mine
            // collision rules both refer to that layer.
            floor.gameObject.layer = FloorLayer;
            // A row of seats that hides part of the carriage: cover for searching guards.
            Add<BoxCollider>("Seats", null, new Vector3(-6, 1, 6)).size = new Vector3(6, 2, 0.5f);

            // BuildPlayer must run before BuildAIDirector, which finds the PickedUpNpcManager that
            // BuildGadgets adds to the player's camera.
            game.player = BuildPlayer();
            // The canvases are built before BuildTrain, which fills the VideoTutorialCanvas made
            // here with its videos.
            BuildCanvases();
            BuildCollectiblePopup();
            BuildPostProcessing();
            // The director is both created and stored on the GameManager in this one step.
            game.aiDirectorInstance = BuildAIDirector();
            BuildObjectives();

            var dialogue = Add<DialogueManager>("DialogueManager");
            dialogue.gameObject.AddComponent<AudioSource>();
            // The dialogue data is built in code by DialogueData rather than loaded.
            dialogue.dialogueData = DialogueData();

            var music = Add<MusicManager>("MusicManager");
            // Four separate sources, so each kind of music has its own player; only the game-over
            // one gets a clip here.
            music.normalAudioSource = music.gameObject.AddComponent<AudioSource>();
            music.alternativeAudioSource = music.gameObject.AddComponent<AudioSource>();
            music.alertedAudioSource = music.gameObject.AddComponent<AudioSource>();
            music.gameOverAudioSource = music.gameObject.AddComponent<AudioSource>();
            // Clip makes a silent clip of 5 s, which is 5000 samples at 1000 Hz.
            music.gameOverAudioSource.clip = Clip("GameOver", 5);
            // The game-over clip must not start when the scene starts.
            music.gameOverAudioSource.playOnAwake = false;

            Add<MissionReportTracker>("MissionReportTracker");
        }

        // ----- player -----

        static Player BuildPlayer()
        {
            // The player stands at the origin, inside the 3 by 2 by 3 start objective trigger that
            // BuildTrain centres at (0, 1, 0).
            var player = Add<Player>("Player");
            GameObject root = player.gameObject;
            // The Player tag and layer matter elsewhere: NPC proximity triggers collide only with
            // PlayerLayer, and the NPC eyes and the rifle bullets include it in their masks.
            root.tag = "Player";
            root.layer = PlayerLayer;
            var controller = root.AddComponent<CharacterController>();
            // With centre 0.9 and height 1.8 the capsule spans 0 to 1.8 above the root; at the
            // shrunken scale of 0.2 that is 0.36, the height of the shrunken NPC controllers.
            controller.center = new Vector3(0, 0.9f, 0);
            controller.height = 1.8f;
            controller.radius = 0.4f;

            var movement = root.AddComponent<PlayerMovement>();
            // The ground check mask is FloorLayer alone (1024), so the Default-layer seats do not
            // count as ground.
            Menus.SetField(movement, "groundCheckLayers", (LayerMask)(1 << FloorLayer));
            // Two ground check points, 0.1 above and 0.2 below the root, set by field name through
            // Menus.SetField.
            Menus.SetField(movement, "groundCheckPos", Child("GroundCheck", root.transform, new Vector3(0, 0.1f, 0)));
            Menus.SetField(movement, "groundCheckPos2", Child("GroundCheck2", root.transform, new Vector3(0, -0.2f, 0)));
            movement.gravity = 20f;
            movement.antiBumbFactor = 0.75f;

            var health = root.AddComponent<PlayerHealth>();
            health.regenWaitTime = 5;
            health.regenPerSecond = 5;

            var footsteps = root.AddComponent<PlayerFootsteps>();
            footsteps.footStepAudioSource = root.AddComponent<AudioSource>();
            // The footstep and landing clips are 0.3 s each, 300 samples at Clip's 1000 Hz.
            footsteps.footStepSounds = new[] { Clip("Step", 0.3f) };
            footsteps.landingSounds = new[] { Clip("Land", 0.3f) };

            // The head at 1.6 m is the same height as the CameraHolder and the NPC eyes.
            Transform head = Child("Head", root.transform, new Vector3(0, 1.6f, 0));
            Transform center = Child("CenterOfBody", root.transform, new Vector3(0, 1f, 0));
            player.headTransform = head;
            player.centerOfBodyTransform = center;
            // Head and body centre are the two detectionTransforms of the player.
            Menus.SetField(player, "detectionTransforms", new[] { head, center });
            // A mask of 1 is the Default layer only; the same value is used for the lean, crouch
            // and interact masks below.
            player.unshrinkBlockingLayers = 1;
            player.shrinkDuration = 1f;
            player.normalScale = Vector3.one;
            // The shrunken scale of 0.2 matches the ShrinkEffect's shrunkenScale and the size of
            // the shrunken NPC prefabs.
            player.shrunkenScale = Vector3.one * 0.2f;
            player.viewModelNormalScale = Vector3.one;
            player.viewModelShrunkenScale = Vector3.one * 0.2f;

            // The camera holder starts at the standing height of 1.6 m, and crouching moves the
            // detection transform to 0.8 m, half of it.
            var extra = Add<PlayerExtraMovement>("CameraHolder", root.transform, new Vector3(0, 1.6f, 0));
            extra.detectionTransform = head;
            extra.detectionTransformStandingYPos = 1.6f;
            extra.detectionTransformCrouchingYPos = 0.8f;
            // The two lean checks face 90 degrees left and right of the holder's forward.
            extra.leanCheckLeft = Child("LeanCheckLeft", extra.transform, Vector3.zero, Quaternion.Euler(0, -90, 0));
            extra.leanCheckRight = Child("LeanCheckRight", extra.transform, Vector3.zero, Quaternion.Euler(0, 90, 0));
            extra.obstacleLayers = 1;
            extra.crouchBlockingLayers = 1;

            // The main camera sits at the holder's origin, so its eye is 1.6 m up; the weapon
            // camera is its child and follows it.
            var camera = Add<Camera>("MainCamera", extra.transform, Vector3.zero);
            camera.fieldOfView = 60;
            player.normalCamera = camera;
            player.weaponCamera = Add<Camera>("WeaponCamera", camera.transform, Vector3.zero);
            // Mouse look on the camera is given the root as the body it turns.
            camera.gameObject.AddComponent<SmoothMouseLook>().characterBody = root;
            var takeDown = root.AddComponent<PlayerTakeDownSystem>();
            // Take-downs look for colliders on EnemyLayer (mask 512) within 1.5 m, measured from
            // the camera transform given as playerTransform.
            takeDown.enemyLayer = 1 << EnemyLayer;
            takeDown.distance = 1.5f;
            takeDown.playerTransform = camera.transform;
            takeDown.takeDownDuration = 1.5f;

            // The weapon system lives on the camera, with the view models as a Bob child held
            // right, down and forward of it.
            var weaponSystem = camera.gameObject.AddComponent<PlayerWeaponSystem>();
            weaponSystem.teleporterCooldown = 3;
            var viewModels = Add<Bob>("ViewModels", camera.transform, new Vector3(0.2f, -0.2f, 0.4f));
            weaponSystem.viewModels = viewModels.gameObject;
            // BuildGadgets casts these slots by index (0 shrink ray to 6 guard dangle), so
            // reordering this array breaks those casts; only the shrink ray and the guard dangle
            // start enabled.
            weaponSystem.weapons = new[]
            {
                Weapon<ShrinkRay>(viewModels.transform, WeaponType.ShrinkRay, "ShrinkRay", true, 3, ("Fire", "Reload"), ("AltFire", "Reload")),
                Weapon<AirbagMine>(viewModels.transform, WeaponType.AirbagMine, "Mine", false, 0),
                Weapon<Banana>(viewModels.transform, WeaponType.Banana, "Banana", false, 0),
                Weapon<Teleporter>(viewModels.transform, WeaponType.Teleporter, "Teleporter", false, 1),
                Weapon<Stopwatch>(viewModels.transform, WeaponType.Stopwatch, "Stopwatch", false, 0),
                Weapon<Spytacles>(viewModels.transform, WeaponType.Spytacles, "Spytacles", false, 0),
                Weapon<NpcDangle>(viewModels.transform, WeaponType.GuardDangle, "GuardDangle", true, 1),
            };
            BuildGadgets(weaponSystem.weapons, camera.transform);
            // Weapon leaves every view model inactive, so the first slot, the shrink ray, is shown
            // here.
            weaponSystem.weapons[0].viewModel.SetActive(true);

            var targeting = camera.gameObject.AddComponent<PlayerTargetingSystem>();
            targeting.playerCamera = camera.transform;
            // Carried objects are held 1.2 m in front of the camera.
            targeting.carryParent = Child("CarryParent", camera.transform, new Vector3(0, 0, 1.2f));
            targeting.interactTargetLayers = 1;
            targeting.interactDistance = 2.5f;
            Menus.SetField(targeting, "throwForce", 8f);
            // Both crosshair sprites are blank new sprites.
            Menus.SetField(targeting, "crosshairDefault", new Sprite());
            Menus.SetField(targeting, "crosshairInteractable", new Sprite());
            // The player's inventory, beside its targeting.
            Menus.SetField(targeting, "inventory", camera.gameObject.AddComponent<Inventory>());
            return player;
        }

        /// <summary>One gadget slot of PlayerWeaponSystem: its view model (inactive until selected) with the
        /// gadget, the animator its waits read and the states its triggers start.</summary>
        static Weapons Weapon<T>(Transform parent, WeaponType type, string name, bool enabled, int ammo,
            params (string trigger, string state)[] triggers) where T : Gadget
        {
            // The view model is deactivated before anything is added, so none of its components
            // run until the slot is selected.
            var viewModel = new GameObject(name + "ViewModel");
            viewModel.SetActive(false);
            viewModel.transform.SetParent(parent, false);
            var animations = new RuntimeAnimatorController();
            // Every slot gets the same five states of 0.5 s each, starting in Equip.
            foreach (string state in new[] { "Equip", "Holster", "Reload", "Fire", "FireDone" }) animations.SetStateLength(state, 0.5f);
            animations.SetDefaultState("Equip");
            // Each pair maps an animator trigger to the state it starts; the shrink ray passes
            // Fire and AltFire, both leading to Reload.
            foreach (var (trigger, state) in triggers) animations.MapTrigger(trigger, state);
            viewModel.AddComponent<Animator>().runtimeAnimatorController = animations;
            viewModel.AddComponent<AudioSource>();
            // The gadget is added last, after its Animator and AudioSource already exist on the
            // view model.
            return new Weapons { name = name, weaponType = type, viewModel = viewModel, gadget = viewModel.AddComponent<T>(), isEnabled = enabled, ammo = ammo };
        }

        /// <summary>The gadgets' inspector fields: what they spawn (projectile, mine, banana peel, teleport
        /// marker, Spytacles overlay), where from and onto which layers.</summary>
        static void BuildGadgets(Weapons[] weapons, Transform camera)
        {
            // Default plus FloorLayer: 1 | 1024 = 1025, the mask for surfaces gadgets can hit or
            // plant on.
            int solid = (1 << 0) | (1 << FloorLayer);
            // The casts rely on the slot order set in BuildPlayer.
            var shrinkRay = (ShrinkRay)weapons[0].gadget;
            shrinkRay.muzzleFlashPrefab = Prefab<ParticleSystem>("MuzzleFlash");
            shrinkRay.muzzleFlashPosition = Child("Muzzle", shrinkRay.transform, new Vector3(0, 0, 0.3f));
            var ray = Prefab<ShrinkRayProjectile>("ShrinkRayProjectile");
            ray.movementSpeed = 30f;
            // The projectile also hits enemies: 1025 | 512 = 1537.
            ray.collisionLayers = solid | (1 << EnemyLayer);
            shrinkRay.projectilePrefab = ray.gameObject;
            shrinkRay.reloadDuration = 1f;

            var mineGadget = (AirbagMine)weapons[1].gadget;
            mineGadget.playerCamera = camera;
            // Mines can be planted on solid surfaces up to 3 m from the camera.
            mineGadget.validLayers = solid;
            mineGadget.plantDistance = 3f;
            mineGadget.viewmodelMine = Child("MineModel", mineGadget.transform, Vector3.zero).gameObject;
            // The mine is built as a scene object and turned into the gadget's prefab at the end
            // of this block.
            var mine = Add<Mine>("AirbagMine");
            // MineLayer ignores Default and FloorLayer collisions, as set in BuildLevel, so the
            // mine's trigger is not set off by the surface it sits on.
            mine.gameObject.layer = MineLayer;
            mine.gameObject.AddComponent<AudioSource>();
            mine.rb = mine.gameObject.AddComponent<Rigidbody>();
            var mineTrigger = mine.gameObject.AddComponent<SphereCollider>();
            mineTrigger.isTrigger = true;
            mine.redOrbMesh = Add<MeshRenderer>("RedOrb", mine.transform, Vector3.zero);
            mine.activatedMaterial = new Material(new Shader("Unlit/Color", "_Color"));
            // The disabled material is a copy of the activated one.
            mine.disabledMaterial = new Material(mine.activatedMaterial);
            mine.knockbackSpherePosition = mine.transform;
            mine.knockbackSphereRadius = 2f;
            mine.forceAmount = 10f;
            // The knockback acts on EnemyLayer only, within 2 m of the mine, with a force of 10.
            mine.affectedLayers = 1 << EnemyLayer;
            mine.cushionObject = Child("Cushion", mine.transform, Vector3.zero);
            mineGadget.projectilePrefab = Engine.MakePrefab(mine).gameObject;

            var banana = (Banana)weapons[2].gadget;
            banana.throwForce = 6f;
            banana.viewmodelBanana = Child("BananaModel", banana.transform, Vector3.zero).gameObject;
            // The banana spawns 0.5 m ahead of the view model.
            banana.spawnPos = Child("BananaSpawn", banana.transform, new Vector3(0, 0, 0.5f));
            // The thrown banana leaves its peel where it lands on the floor.
            var thrown = Add<BananaThrowable>("Banana");
            thrown.gameObject.AddComponent<Rigidbody>();
            thrown.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
            var peel = Add<BananaTrap>("BananaPeel");
            peel.gameObject.AddComponent<AudioSource>();
            var peelTrigger = peel.gameObject.AddComponent<BoxCollider>();
            peelTrigger.isTrigger = true;
            // With centre 0.1 and height 0.2, the peel's trigger spans from the root to 0.2 m
            // above it, 0.5 m square.
            peelTrigger.center = new Vector3(0, 0.1f, 0);
            peelTrigger.size = new Vector3(0.5f, 0.2f, 0.5f);
            peel.trigger = peelTrigger;
            // The peel becomes a prefab first so the thrown banana's prefab refers to it; then the
            // thrown banana becomes the gadget's prefab.
            thrown.bananaPeel = Engine.MakePrefab(peel).gameObject;
            banana.projectilePrefab = Engine.MakePrefab(thrown).gameObject;

            var teleporter = (Teleporter)weapons[3].gadget;
            // The teleport itself is done by a NewTeleporter on the same view model, reaching up
            // to 10 m onto solid surfaces.
            teleporter.teleporter = teleporter.gameObject.AddComponent<NewTeleporter>();
            teleporter.teleporter.targetPositionEffectPrefab = Prefab<Transform>("TeleportTarget");
            teleporter.teleporter.collisionLayers = solid;
            teleporter.teleporter.maxDistance = 10f;

            // The stopwatch is used through its Gadget type; its fields are set by name, a 5 s
            // time stop.
            var stopwatch = weapons[4].gadget;
            Menus.SetField(stopwatch, "stopTimeDuration", 5f);
            Menus.SetField(stopwatch, "viewmodelMeshes", new[] { Child("StopwatchModel", stopwatch.transform, Vector3.zero).gameObject });

            var effect = Add<SpytaclesEffect>("SpytaclesEffect");
            effect.gameObject.AddComponent<Canvas>();
            Menus.SetField(effect, "effectOverlayImg", Add<Image>("Overlay", effect.transform, Vector3.zero));
            // The Spytacles overlay becomes a prefab; its range is 20 m and it lasts 5 s.
            Menus.SetField(weapons[5].gadget, "spytaclesEffectPrefab", Engine.MakePrefab(effect));
            Menus.SetField(weapons[5].gadget, "effectDistance", 20f);
            Menus.SetField(weapons[5].gadget, "effectDuration", 5f);

            // The guard dangle holds a picked-up NPC's puppet, which the player's PickedUpNpcManager puts there.
            var dangle = (NpcDangle)weapons[6].gadget;
            // Held 0.3 m ahead of and 0.1 m below the view model.
            dangle.shrunkenNpcPosition = Child("ShrunkenNpcPosition", dangle.transform, new Vector3(0, -0.1f, 0.3f));
            // This PickedUpNpcManager shares the dangle's position transform; it is the one
            // BuildAIDirector later finds and gives the director's puppets.
            camera.gameObject.AddComponent<PickedUpNpcManager>().shrunkenNpcPosition = dangle.shrunkenNpcPosition;
        }

        /// <summary>
        /// Each HUD element is a root GameObject with a Canvas; most private fields are filled
        /// through Menus.SetField, so each string in the arrays below must match a field name on
        /// its component, and the same string names the child object.
        /// </summary>
        static void BuildCanvases()
        {
            var crosshair = Add<CrosshairCanvas>("CrosshairCanvas");
            crosshair.gameObject.AddComponent<Canvas>();
            crosshair.crosshair = Add<Image>("Crosshair", crosshair.transform, Vector3.zero);

            // Its videos are added later by BuildTrain.
            var tutorials = Add<VideoTutorialCanvas>("VideoTutorialCanvas");
            tutorials.gameObject.AddComponent<Canvas>();
            tutorials.gameObject.AddComponent<CanvasGroup>();

            // The player's HUD: the gadget panel with its ammo counter and cooldown, the crouch icons, fading in and out.
            var hud = Add<PlayerCanvas>("PlayerCanvas");
            hud.gameObject.AddComponent<Canvas>();
            hud.gameObject.AddComponent<CanvasGroup>();
            Transform t = hud.transform;
            // A single item panel with its own Animator.
            Menus.SetField(hud, "itemPanels", new[] { new ItemPanel { animator = Add<Animator>("ItemPanel", t) } });
            foreach (string panel in new[] { "objAmmoPanel", "objCooldownPanel", "normalCrouchElement", "shrunkCrouchElement" })
                Menus.SetField(hud, panel, Add<RectTransform>(panel, t).gameObject);
            foreach (string image in new[] { "imgStandCrouch", "imgStandCrouchHurt", "imgStandCrouchShrunk", "imgStandCrouchShrunkHurt", "imgStandCrouchShrunkShadow" })
                Menus.SetField(hud, image, Add<Image>(image, t));
            var header = Add<TextMeshProUGUI>("AmmoHeader", t).gameObject.AddComponent<LocalizeTextMeshProText>();
            header.localizationKey = "Menu.Ammo";
            Menus.SetField(hud, "tmpAmmoHeaderLocalize", header);
            Menus.SetField(hud, "tmpAmmoCounter", Add<TextMeshProUGUI>("AmmoCounter", t));
            Menus.SetField(hud, "inventoryCanvasGroup", Add<CanvasGroup>("Inventory", t));
            Menus.SetField(hud, "cooldownSlider", Add<Slider>("Cooldown", t));
            // The same 0.5 s is used for the wait before fading and for both fade durations.
            foreach (string duration in new[] { "waitBeforeFade", "fadeInDuration", "fadeOutDuration" }) Menus.SetField(hud, duration, 0.5f);

            // The guards' status icons: an arrow to each guard that is spotting the player, growing with his meter.
            var statusIcons = Add<EnemyStatusIndicatorCanvas>("EnemyStatusIndicatorCanvas");
            statusIcons.gameObject.AddComponent<Canvas>();
            statusIcons.gameObject.AddComponent<CanvasGroup>();

            var fader = Add<FaderCanvas>("FaderCanvas");
            fader.gameObject.AddComponent<Canvas>();
            // The fade image is a child of the fader canvas.
            fader.fadeImage = Add<Image>("FadeImage", fader.transform);

            // The objectives HUD: a panel that lists one entry per current objective.
            var objectives = Add<CurrentObjectivesCanvas>("CurrentObjectivesCanvas");
            objectives.gameObject.AddComponent<Canvas>();
            objectives.objectivesPanel = Child("ObjectivesPanel", objectives.transform, Vector3.zero);
            // The entry template is built in the scene, its four icons hidden, and then made into
            // the prefab the canvas instantiates per objective.
            var entry = Add<UIObjective>("UIObjective");
            entry.objectiveText = Add<TextMeshProUGUI>("Title", entry.transform);
            foreach (string icon in new[] { "completedIcon", "failedIcon", "primaryIcon", "optionalIcon" })
            {
                GameObject go = Child(icon, entry.transform, Vector3.zero).gameObject;
                go.SetActive(false);
                Menus.SetField(entry, icon, go);
            }
            // Objectives listed on the HUD are instances of this prefab.
            objectives.objectivePrefab = Engine.MakePrefab(entry);

            var subtitles = Add<SubtitleCanvas>("SubtitleCanvas");
            subtitles.gameObject.AddComponent<Canvas>();
            subtitles.subtitleText = Add<TextMeshProUGUI>("Subtitle", subtitles.transform);

            // The pop-up tutorials: GameManager initializes the level's one TutorialManager, which opens its canvas.
            var popups = Add<TutorialManager>("TutorialManager");
            popups.gameObject.AddComponent<AudioSource>();
            popups.newTutorialSound = Clip("NewTutorial", 0.5f);
            // The tutorial canvas is likewise built once and kept only as a prefab on the
            // TutorialManager.
            var popup = Add<TutorialCanvas>("TutorialCanvas");
            popup.gameObject.AddComponent<Canvas>();
            popup.mainPanel = Child("Panel", popup.transform, Vector3.zero);
            popup.titleText = Add<TextMeshProUGUI>("Title", popup.mainPanel);
            popup.contentText = Add<TextMeshProUGUI>("Content", popup.mainPanel);
            popups.tutorialCanvasPrefab = Engine.MakePrefab(popup).gameObject;
        }

        static void BuildPostProcessing()
        {
            var manager = Add<PostProcessingManager>("PostProcessingManager");
            manager.normalVolume = Add<PostProcessVolume>("NormalVolume", manager.transform, Vector3.zero);
            manager.shrunkenVolume = Add<PostProcessVolume>("ShrunkenVolume", manager.transform, Vector3.zero);
            manager.stopwatchVolume = Add<PostProcessVolume>("StopwatchVolume", manager.transform, Vector3.zero);
            manager.stopwatchVolume.sharedProfile = Assets.Profile("Stopwatch");
            // All three volumes are global; only the stopwatch one gets a profile here.
            foreach (var volume in new[] { manager.normalVolume, manager.shrunkenVolume, manager.stopwatchVolume }) volume.isGlobal = true;
        }

        // ----- AI -----

        static AIDirector BuildAIDirector()
        {
            var director = Add<AIDirector>("AIDirector");
            GameObject go = director.gameObject;
            var alarm = go.AddComponent<AlarmSystem>();
            alarm.audioSource = go.AddComponent<AudioSource>();
            // The alarm jingle is a 2 s clip, 2000 samples.
            alarm.audioSource.clip = Clip("AlarmJingle", 2);
            alarm.latestPlayerPositionEffectPrefab = Prefab<Transform>("LatestPlayerPositionEffect");
            go.AddComponent<ItemFinder>();
            // Sight is blocked by the Default layer only.
            go.AddComponent<EnemyNavigationHelper>().sightBlockingLayers = 1;
            // This fills director.puppets, which the next line hands on.
            BuildNpcPrefabs(director);
            // Finds the PickedUpNpcManager added in BuildGadgets; if BuildPlayer had not run yet
            // this lookup would find nothing.
            Object.FindObjectOfType<PickedUpNpcManager>().pickedUpNpcPrefabs = director.puppets;

            var alarmBox = Add<AlarmBox>("AlarmBox", null, new Vector3(8, 0, 16));
            // The NPC stands 0.8 m in front of the alarm box, along its local -z.
            alarmBox.npcPosition = Child("NpcPosition", alarmBox.transform, new Vector3(0, 0, -0.8f));

            var astar = Add<AstarPath>("A*");
            // x runs -8 to 8 and z 0 to 20 in steps of 4: 5 by 6 gives 30 graph nodes.
            for (int x = -8; x <= 8; x += 4)
                for (int z = 0; z <= 20; z += 4)
                    astar.data.pointGraph.AddNode(new Vector3(x, 0, z));
            return director;
        }

        /// <summary>One prefab per NPC kind in the director's lists, sharing the spot indicator and the rifle;
        /// conductors, scientists, agents, the office manager, the head scientist and the hacker have shrunken copies
        /// and puppets.</summary>
        static void BuildNpcPrefabs(AIDirector director)
        {
            // One indicator prefab and one rifle prefab are made here and shared by every NPC
            // prefab.
            SpotStatusIndicator indicator = SpotStatusIndicatorPrefab();
            AssaultRifle rifle = RiflePrefab();
            GameObject Npc<T>(NpcType type, bool armed, GameObject shrunken = null) where T : BaseNpcController
                => NpcPrefab<T>(type, indicator, armed ? rifle : null, shrunken);
            // A shrunken copy comes with its puppet: the body the player carries in its place, and the one that a guard
            // shrunk on the toilet leaves there.
            var puppets = new System.Collections.Generic.List<Puppet>();
            // Besides returning the shrunken prefab, this adds the matching puppet to the list, so
            // the list's order follows the order of these calls.
            GameObject Shrunken<T>(NpcType type) where T : BaseNpcController
            {
                puppets.Add(PuppetPrefab(type));
                return ShrunkenPrefab<T>(type);
            }

            // The Shrunken argument is evaluated before Npc runs, so the shrunken prefab already
            // exists when the full-size one stores it.
            director.npcAgentPrefabs = new[] { Npc<NpcAgent>(NpcType.Agent, true, Shrunken<ShrunkenNpcAgent>(NpcType.Agent)) };
            director.npcStasiPrefabs = new[] { Npc<NpcAgent>(NpcType.Stasi, true, Shrunken<ShrunkenNpcAgent>(NpcType.Stasi)) };
            director.npcScientistPrefabs = new[] { Npc<NpcScientist>(NpcType.Scientist, false, Shrunken<ShrunkenNpcScientist>(NpcType.Scientist)) };
            director.npcConductorPrefabs = new[] { Npc<NpcConductor>(NpcType.Conductor, false, Shrunken<ShrunkenNpcConductor>(NpcType.Conductor)) };
            director.npcHeadScientistPrefab = Npc<NpcHeadScientist>(NpcType.HeadScientist, false, Shrunken<ShrunkenNpcHeadScientist>(NpcType.HeadScientist));
            director.npcOfficeManagerPrefab = Npc<NpcOfficeManager>(NpcType.OfficeManager, true, Shrunken<ShrunkenNpcOfficeManager>(NpcType.OfficeManager));
            // The train NPCs get no shrunken copy and add no puppet.
            director.npcTrainGeneralPrefab = Npc<NpcTrain>(NpcType.TrainGeneral, false);
            director.npcTrainHeadScientistPrefab = Npc<NpcTrain>(NpcType.TrainHeadScientist, false);
            // Testo's controller stands under his prefab's root, which Labs Redux hides.
            var testo = new GameObject("Testo");
            // The Testo instance is parented under a plain root, and that root becomes the prefab.
            Object.Instantiate(Npc<NpcTesto>(NpcType.Testo, false), testo.transform);
            director.npcTestoPrefab = Engine.MakePrefab(testo);
            director.npcHackerPrefab = Npc<NpcHacker>(NpcType.Hacker, false, Shrunken<ShrunkenNpcHacker>(NpcType.Hacker));
            // Seven puppets, in call order: Agent, Stasi, Scientist, Conductor, HeadScientist,
            // OfficeManager, Hacker.
            director.puppets = puppets.ToArray();
            director.shrinkEffect = ShrinkEffectPrefab();
        }

        /// <summary>The clips the NPC states wait on: the upper-body ones (weapon, alarm, confusion) on layer 1, the
        /// rest on layer 0. Smoking runs from its start to its end clip without help, so the start trigger leads to
        /// the end clip.</summary>
        static RuntimeAnimatorController NpcAnimations()
        {
            var animations = new RuntimeAnimatorController();
            foreach (string clip in new[] { "holster", "unholster", "shoot", "reload", "activateAlarm", "confused" })
            {
                // Each of these six triggers starts the clip of the same name on layer 1; each
                // state lasts 0.6 s.
                animations.MapTrigger(clip, clip, 1);
                animations.SetStateLength(clip, 0.6f);
            }
            // The startSmoking trigger goes straight to endSmoking, which lasts 3 s.
            animations.MapTrigger("startSmoking", "endSmoking");
            animations.SetStateLength("endSmoking", 3f);
            return animations;
        }

        /// <summary>An NPC prefab with the parts BaseNpcController looks up under its root; an armed one carries the
        /// rifle, with the hand and holster anchors unless told otherwise.</summary>
        public static GameObject NpcPrefab<T>(NpcType type, SpotStatusIndicator indicator, AssaultRifle rifle, GameObject shrunken,
            bool anchors = true) where T : BaseNpcController
        {
            // The object and characterName both come from the NpcType's name.
            var npc = Add<T>(type.ToString());
            GameObject root = npc.gameObject;
            root.tag = "Enemy";
            root.layer = EnemyLayer;
            npc.npcType = type;
            npc.characterName = type.ToString();
            // Each prefab gets its own new settings asset.
            npc.enemySettings = ScriptableObject.CreateInstance<EnemySettingsSO>();
            npc.spotStatusIndicatorPrefab = indicator;
            // A null GameObject tests false, so train NPCs and Testo get no shrunkenVersion.
            if (shrunken) npc.shrunkenVersion = shrunken.transform;
            // The hacker is the seated informant too: the trigger around his seat is his first collider, the one that
            // his Hacker turns off when the player walks in.
            if (npc is NpcHacker)
            {
                // Added before any other collider so that it is the hacker's first one.
                var seat = root.AddComponent<SphereCollider>();
                seat.isTrigger = true;
                seat.center = new Vector3(0, 0.9f, 0);
                seat.radius = 2f;
            }
            // Same capsule as the player: centre 0.9, height 1.8.
            var controller = root.AddComponent<CharacterController>();
            controller.center = new Vector3(0, 0.9f, 0);
            controller.height = 1.8f;
            controller.radius = 0.4f;
            root.AddComponent<AIPath>();
            root.AddComponent<Seeker>();
            root.AddComponent<Animator>().runtimeAnimatorController = NpcAnimations();
            root.AddComponent<LookAtIK>();
            root.AddComponent<Status>();
            // Eyes at 1.6 m see through nothing but Default, PlayerLayer and FloorLayer: 1 | 256 |
            // 1024 = 1281.
            var eyes = Add<EnemySight>("Eyes", root.transform, new Vector3(0, 1.6f, 0));
            eyes.raycastLayers = (1 << 0) | (1 << PlayerLayer) | (1 << FloorLayer);
            root.AddComponent<EnemySpotting>();
            var proximity = Add<EnemyProximity>("Proximity", root.transform, Vector3.zero);
            var trigger = proximity.gameObject.AddComponent<CapsuleCollider>();
            trigger.isTrigger = true;
            trigger.center = new Vector3(0, 0.9f, 0);
            trigger.radius = 1.2f;
            // ProximityLayer collides only with PlayerLayer, so only the player sets this trigger
            // off.
            proximity.gameObject.layer = ProximityLayer;
            // The normal radius equals the trigger's 1.2; when alerted it is 2.
            proximity.colliderNormalRadius = 1.2f;
            proximity.colliderAlertedRadius = 2f;
            // The body, whose shader has the see-through value that Spytacles fades in.
            Add<SkinnedMeshRenderer>("Body", root.transform).sharedMaterial = new Material(new Shader("Npc/SeeThrough", "_SeeThroughTransparency"));
            var voice = root.AddComponent<EnemyDialogueManager>();
            voice.dialogueAudioSource = root.AddComponent<AudioSource>();
            // Adds the PuppetMaster child and sets both hip references on the controller.
            Puppet(npc);
            var magazines = root.AddComponent<MagazineManager>();
            Menus.SetField(magazines, "magazinePrefabs", new[] { Prefab<Transform>("Magazine") });
            Add<MagazinePosition>("MagazinePosition", root.transform, new Vector3(0.2f, 1.2f, 0.3f));
            npc.combatCollider = Child("CombatCollider", root.transform, Vector3.zero).gameObject;
            // The status indicator floats 2 m above the root.
            npc.enemyStatusIndicator = Add<EnemyStatusIndicator>("EnemyStatusIndicator", root.transform, new Vector3(0, 2, 0));
            npc.enemyStatusIndicator.offScreenIcon = new Sprite();
            npc.enemyStatusIndicator.onScreenIcon = new Sprite();
            // A null rifle, passed for unarmed NPCs, skips the aim IK, weapon manager and anchors.
            if (rifle)
            {
                root.AddComponent<AimIK>();
                root.AddComponent<WeaponManager>().weaponPrefab = rifle;
                // Callers can pass false to skip the hand and holster anchors.
                if (anchors)
                {
                    Add<WeaponPosition>("WeaponPosition", root.transform, new Vector3(0.3f, 1.3f, 0.3f));
                    Add<HolsterPosition>("HolsterPosition", root.transform, new Vector3(0.3f, 1f, -0.2f));
                }
            }
            if (npc is NpcHacker)
            {
                // Added after the Body, so GetComponentInChildren finds that SkinnedMeshRenderer.
                var hacker = root.AddComponent<Hacker>();
                hacker.animator = root.GetComponent<Animator>();
                hacker.skinnedMeshRenderer = root.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            return Engine.MakePrefab(root);
        }

        /// <summary>A shrunken NPC: a fifth of the size, no senses, and a pickup the player can carry, tagged and on
        /// the layer that the player's targeting picks up.</summary>
        static GameObject ShrunkenPrefab<T>(NpcType type) where T : BaseNpcController
        {
            // Named with the Shrunken prefix before the type name.
            var npc = Add<T>("Shrunken" + type);
            GameObject root = npc.gameObject;
            // Tagged PickableNpc and not put on EnemyLayer; it keeps the Default layer.
            root.tag = "PickableNpc";
            npc.npcType = type;
            npc.characterName = type.ToString();
            npc.isShrunkenVersion = true;
            npc.enemySettings = ScriptableObject.CreateInstance<EnemySettingsSO>();
            var controller = root.AddComponent<CharacterController>();
            // One fifth of the full-size capsule: height 1.8 becomes 0.36, centre 0.9 becomes
            // 0.18.
            controller.center = new Vector3(0, 0.18f, 0);
            controller.height = 0.36f;
            controller.radius = 0.1f;
            root.AddComponent<AIPath>();
            root.AddComponent<Seeker>();
            root.AddComponent<Animator>().runtimeAnimatorController = NpcAnimations();
            root.AddComponent<Status>();
            Puppet(npc);
            // The kinematic body lets the shrunken NPC be carried without physics moving it.
            root.AddComponent<Rigidbody>().isKinematic = true;
            var pickup = root.AddComponent<ShrunkenNpcPickup>();
            pickup.npcType = type;
            pickup.isNpc = true;
            return Engine.MakePrefab(root);
        }

        /// <summary>The ragdoll: one kinematic muscle at the hip, which lies where the NPC stands, as the stand-in
        /// PuppetMaster runs no ragdoll that would move it.</summary>
        static void Puppet(BaseNpcController npc)
        {
            var puppet = Add<PuppetMaster>("PuppetMaster", npc.transform, Vector3.zero);
            // The hip stays kinematic at the NPC's root.
            npc.puppetMasterHip = Add<Rigidbody>("Hip", puppet.transform, Vector3.zero);
            npc.puppetMasterHip.isKinematic = true;
            puppet.muscles = new[] { new Muscle { transform = npc.puppetMasterHip.transform, rigidbody = npc.puppetMasterHip } };
            // The humanoid hip sits 1 m up, as a separate transform from the puppet hip.
            npc.humanoidHip = Child("HumanoidHip", npc.transform, new Vector3(0, 1, 0));
        }

        /// <summary>The limp body that stands in for a shrunken NPC: its hip, the one muscle of its PuppetMaster, is
        /// the body that is thrown or falls; it is kinematic until then.</summary>
        static Puppet PuppetPrefab(NpcType type)
        {
            var puppet = Add<Puppet>(type + "Puppet");
            puppet.npcType = type;
            var master = Add<PuppetMaster>("PuppetMaster", puppet.transform, Vector3.zero);
            // The hip sits 0.1 m up with a 0.1 m sphere, so its collider just touches the root's
            // height.
            puppet.rb = Add<Rigidbody>("Hip", master.transform, new Vector3(0, 0.1f, 0));
            puppet.rb.isKinematic = true;
            // Layer 18, PuppetLayer, the same layer BuildLevel never names.
            puppet.rb.gameObject.layer = PuppetLayer;
            puppet.rb.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
            master.muscles = new[] { new Muscle { transform = puppet.rb.transform, rigidbody = puppet.rb } };
            return Engine.MakePrefab(puppet);
        }

        /// <summary>The shrink effect: a silhouette that scales over half a second and then removes the effect.</summary>
        static Transform ShrinkEffectPrefab()
        {
            var effect = Add<ShrinkEffect>("ShrinkEffect");
            effect.effectDuration = 0.5f;
            effect.normalScale = Vector3.one;
            // Scales from 1 to 0.2, the player's shrunken scale, over 0.5 s.
            effect.shrunkenScale = Vector3.one * 0.2f;
            var silhouette = Add<LerpScale>("Silhouette", effect.transform, Vector3.zero);
            // The silhouette starts hidden.
            silhouette.gameObject.SetActive(false);
            effect.silhouettes = new[] { silhouette };
            return Engine.MakePrefab(effect).transform;
        }

        /// <summary>The guard's rifle: its shots are projectiles that hurt the player.</summary>
        public static AssaultRifle RiflePrefab()
        {
            var rifle = Add<AssaultRifle>("AssaultRifle");
            rifle.gameObject.AddComponent<AudioSource>();
            // The muzzle is 0.6 m ahead of the rifle's root.
            rifle.muzzlePosition = Child("Muzzle", rifle.transform, new Vector3(0, 0, 0.6f));
            rifle.muzzleFlashPrefab = Prefab<ParticleSystem>("RifleMuzzleFlash").transform;
            var bullet = Prefab<Projectile>("Bullet");
            bullet.movementSpeed = 40f;
            // Each bullet does 25 damage, travels at 40 and hits Default, PlayerLayer and
            // FloorLayer, mask 1281.
            bullet.damageAmount = 25f;
            bullet.collisionLayers = (1 << 0) | (1 << PlayerLayer) | (1 << FloorLayer);
            rifle.projectilePrefab = bullet.transform;
            // At most five rounds per magazine.
            rifle.fireFreq = 1f;
            rifle.maxAmmo = 5;
            return Engine.MakePrefab(rifle);
        }

        /// <summary>
        /// Built at the scene root with no parent, then made into a prefab.
        /// </summary>
        public static SpotStatusIndicator SpotStatusIndicatorPrefab() => Engine.MakePrefab(SpotStatusIndicator(null, Vector3.zero));

        /// <summary>The question mark that grows while something spots the player, and the exclamation mark.</summary>
        public static SpotStatusIndicator SpotStatusIndicator(Transform parent, Vector3 localPosition)
        {
            var indicator = Add<SpotStatusIndicator>("SpotStatusIndicator", parent, localPosition);
            // Both marks share this one material instance.
            var material = new Material(new Shader("Unlit/Color", "_Color"));
            indicator.questionMark = Add<MeshRenderer>("QuestionMark", indicator.transform, Vector3.zero).transform;
            indicator.exclamationMark = Add<MeshRenderer>("ExclamationMark", indicator.transform, Vector3.zero).transform;
            indicator.questionMark.GetComponent<Renderer>().material = material;
            indicator.exclamationMark.GetComponent<Renderer>().material = material;
            // Both marks grow up to 0.3 on each axis, and the colour goes from yellow to red.
            indicator.cubeMaxScale = new Vector3(0.3f, 0.3f, 0.3f);
            indicator.startColor = Color.yellow;
            indicator.endColor = Color.red;
            return indicator;
        }

        /// <summary>The train: the tutorial guards' carriage ahead of the player's start, and behind it the carriages of
        /// the mission, one after another down the train: a gadget to take in each (the bananas and mines with a box
        /// of them beside) and past it the spot that counts as past its guard, the conductor who comes in with the
        /// shrink ray, the eavesdrop spot with its checkpoint and the hiding place that the eavesdrop opens; and the
        /// videos of the gadgets.</summary>
        static void BuildTrain()
        {
            // The first objective is given by a trigger around the player's start; its marker shows the bananas.
            var trigger = Add<BoxCollider>("StartObjectiveTrigger", null, new Vector3(0, 1, 0));
            // The 3 by 2 by 3 box centred at (0, 1, 0) spans the floor to 2 m up around the
            // origin, where the player starts.
            trigger.isTrigger = true;
            trigger.size = new Vector3(3, 2, 3);
            // Assets.TrainObjectives is read at indices 0 to 8 in this method, so it needs at
            // least nine entries.
            trigger.gameObject.AddComponent<ObjectiveTrigger>().objectiveId = Assets.TrainObjectives[0];

            // The route's two points at local x -6 and 6 land at world (-6, 0, 12) and (6, 0, 12);
            // it loops with a 1 s wait at each.
            var route = Add<PatrolRoute>("PatrolRoute", null, new Vector3(0, 0, 12));
            route.loop = true;
            foreach (float x in new[] { -6f, 6f })
            {
                var point = Add<PatrolPoint>("PatrolPoint", route.transform, new Vector3(x, 0, 0));
                point.waitTime = 1f;
                route.patrolPoints.Add(point);
            }

            var train = Add<TrainManager>("TrainManager");
            // The level id is the Train value of SceneNameAsEnum cast to int.
            train.levelId = (int)SceneNameAsEnum.Train;
            train.youGotCaughtCanvas = Add<CanvasGroup>("YouGotCaughtCanvas").gameObject;
            train.youGotCaughtCanvas.AddComponent<Canvas>();
            var difficulties = new[] { Difficulty.Easy, Difficulty.Normal, Difficulty.Hard };
            train.difficultyVariables = new DifficultyVariables[difficulties.Length];
            // One guards root per difficulty, each with one spawn at local x -2, 0 or 2 on z 12,
            // all on the same route.
            for (int i = 0; i < difficulties.Length; i++)
            {
                var guards = new GameObject("Guards" + difficulties[i]);
                var spawn = Add<NpcSpawn>("NpcSpawn", guards.transform, new Vector3(2 * i - 2, 0, 12));
                spawn.patrolRoute = route;
                // The train is the tutorial: a guard who spots the player sends her back to the checkpoint.
                spawn.isTutorial = true;
                train.difficultyVariables[i] = new DifficultyVariables { difficulty = difficulties[i], guardsParent = guards };
            }

            // Passing true lets FindObjectOfType also find an inactive canvas.
            var videos = Object.FindObjectOfType<VideoTutorialCanvas>(true);
            videos.tutorials = new[] { "bananas", "airbagmines", "teleporter", "shrinkray" }.Select(name => new GameObjectToTutorialName
            {
                tutorialName = name, tutorialGameObject = Add<Image>(name + "Video", videos.transform).gameObject,
            }).ToArray();
            // All four video images start hidden.
            foreach (var video in videos.tutorials) video.tutorialGameObject.SetActive(false);

            // Down the train: each gadget at eye height, 1.8 m before the spot past its guard.
            var gadgets = new (string name, UnityEngine.Events.UnityAction equipped)[]
            {
                ("Banana", train.BananaEquipped), ("Mine", train.AirbagMineEquipped), ("Teleporter", train.TeleporterEquipped), ("ShrinkRay", train.ShrinkRayEquipped),
            };
            // Worked through: the banana (i 0) sits at z -4 and its passed trigger at z -8
            // completes objective 1 and gives 2; the shrink ray (i 3) sits at z -28 and its
            // trigger at z -32 completes 7 and gives 8.
            for (int i = 0; i < gadgets.Length; i++)
            {
                var pickup = Add<BoxCollider>(gadgets[i].name + "Pickup", null, new Vector3(0, 1.6f, -4 - 8 * i));
                pickup.size = Vector3.one * 0.4f;
                // Tagged Equippable, with a persistent listener that calls the TrainManager method
                // for that gadget.
                pickup.tag = "Equippable";
                var equippable = pickup.gameObject.AddComponent<EquippableItem>();
                equippable.gadgetName = gadgets[i].name;
                equippable.equipEvent.AddPersistentListener(gadgets[i].equipped);
                // Only the bananas get an objective marker, following the pickup.
                if (i == 0)
                {
                    var marker = Add<ObjectiveMarker>("BananasMarker");
                    marker.objectiveId = Assets.TrainObjectives[0];
                    marker.followTarget = pickup.transform;
                }
                if (i < 2)
                {
                    // Beside the bananas and the mines, an endless box of them that comes back whenever they run out.
                    var box = Add<BoxCollider>(gadgets[i].name + "Ammo", null, new Vector3(1, 1.6f, -4 - 8 * i));
                    box.size = Vector3.one * 0.4f;
                    box.tag = "Ammo";
                    var ammo = box.gameObject.AddComponent<AmmoInfinite>();
                    // The first box refills bananas, the second mines, three at a time.
                    Menus.SetField(ammo, "ammoForWeapon", i == 0 ? WeaponType.Banana : WeaponType.AirbagMine);
                    Menus.SetField(ammo, "ammoCount", 3);
                    Menus.SetField(ammo, "pickupCollider", box);
                    Menus.SetField(ammo, "ammoBox", Child(gadgets[i].name + "Box", box.transform, Vector3.zero).gameObject);
                }
                // The trigger object is named after the objective id it completes, 8 m wide and 1
                // m thick across the carriage.
                var passed = Add<BoxCollider>(Assets.TrainObjectives[2 * i + 1], null, new Vector3(0, 1, -8 - 8 * i));
                passed.isTrigger = true;
                passed.size = new Vector3(8, 2, 1);
                var completion = passed.gameObject.AddComponent<ObjectiveCompleteTrigger>();
                completion.objectiveId = Assets.TrainObjectives[2 * i + 1];
                completion.nextObjectiveId = Assets.TrainObjectives[2 * i + 2];
            }
            // The tutorial's conductor, who comes in behind the player once she takes the shrink ray, facing her.
            var conductor = Add<NpcSpawn>("Conductor", null, new Vector3(0, 0, -26));
            // Turned 180 degrees so it faces +z, back toward where the player comes from.
            conductor.transform.rotation = Quaternion.Euler(0, 180, 0);
            conductor.npcType = NpcType.Conductor;
            conductor.isTutorial = true;
            // The spawn starts inactive and is handed to the TrainManager's conductor field.
            conductor.gameObject.SetActive(false);
            Menus.SetField(train, "conductor", conductor.gameObject);

            // The checkpoint sits at z -40, past the last gadget's trigger at z -32.
            var checkpoint = Add<BoxCollider>("TrainCheckpoint", null, new Vector3(0, 0, -40));
            checkpoint.isTrigger = true;
            checkpoint.size = new Vector3(8, 2, 1);
            checkpoint.gameObject.AddComponent<TrainCheckpoint>();
            // The eavesdrop spot at z -44 calls AtEavesdropPosition when entered.
            PlayerTrigger("EavesdropPosition", new Vector3(0, 1, -44), train.AtEavesdropPosition);
            train.hideCompleteTrigger = PlayerTrigger("HidingPlace", new Vector3(0, 1, -48), train.Hide).gameObject;
            // The hiding place at z -48 starts inactive.
            train.hideCompleteTrigger.SetActive(false);
        }

        /// <summary>A trigger box that calls the method when the player enters it, as wired in the inspector.</summary>
        public static PlayerTriggerEvent PlayerTrigger(string name, Vector3 position, UnityEngine.Events.UnityAction onEnter)
        {
            // A 2 m cube centred on the position; at y 1 it spans the floor to 2 m up.
            var box = Add<BoxCollider>(name, null, position);
            box.isTrigger = true;
            box.size = new Vector3(2, 2, 2);
            var trigger = box.gameObject.AddComponent<PlayerTriggerEvent>();
            // The listener is persistent, like one set in the inspector.
            trigger.onTriggerEnterEvent.AddPersistentListener(onEnter);
            return trigger;
        }

        /// <summary>The popup that names a collectible when it is found; it knows every collectible, named by its
        /// words.</summary>
        static void BuildCollectiblePopup()
        {
            var popup = Add<CollectiblePopup>("CollectiblePopup");
            popup.gameObject.AddComponent<Canvas>();
            var data = ScriptableObject.CreateInstance<CollectibleDataSO>();
            // One entry for every value of each enum, each named by Words from its identifier.
            data.hiddenCollectibles = ((HiddenCollectible[])System.Enum.GetValues(typeof(HiddenCollectible)))
                .Select(c => new HiddenCollectibleInfo { name = Words(c.ToString()), hiddenCollectible = c }).ToArray();
            data.storyCollectibles = ((StoryCollectible[])System.Enum.GetValues(typeof(StoryCollectible)))
                .Select(c => new StoryCollectibleInfo { name = Words(c.ToString()), storyCollectible = c }).ToArray();
            popup.collectibleDataSO = data;
            Menus.SetField(popup, "showPopupDuration", 3f);
            // The field names are built from the kind, such as hiddenCollectibleCanvas and
            // storyCollectibleNameText, so they must match the popup's fields.
            foreach (string kind in new[] { "hidden", "story" })
            {
                var canvas = Add<Transform>(kind + "CollectibleCanvas", popup.transform).gameObject;
                Menus.SetField(popup, kind + "CollectibleCanvas", canvas);
                Menus.SetField(popup, kind + "CollectibleNameText", Add<TMPro.TextMeshProUGUI>("Name", canvas.transform));
            }
            var animations = new RuntimeAnimatorController();
            // Four open and close states of 0.5 s each.
            foreach (string state in new[] { "HiddenCollectiblePopupOpen", "HiddenCollectiblePopupClose", "StoryCollectiblePopupOpen", "StoryCollectiblePopupClose" })
                animations.SetStateLength(state, 0.5f);
            var animator = popup.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = animations;
            Menus.SetField(popup, "animator", animator);
        }

        /// <summary>
        /// Puts a space between a lowercase letter and the capital after it: FooBar becomes Foo
        /// Bar, while an all-capitals run like ABC stays as it is.
        /// </summary>
        static string Words(string name) => System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " ");

        // ----- objectives, dialogue -----

        static void BuildObjectives()
        {
            var objectives = Add<ObjectiveSystem>("ObjectiveSystem");
            objectives.gameObject.AddComponent<ObjectiveMarkerManager>();
            // Resources.Load returns null if no ObjectiveData asset of this type is under a
            // Resources folder.
            objectives.objectiveData = Resources.Load<ObjectiveDataSO>("ObjectiveData");
        }

        static DialogueSO DialogueData()
        {
            var data = ScriptableObject.CreateInstance<DialogueSO>();
            data.sceneDialogue = new[]
            {
                new SceneDialogue
                {
                    // The one scene dialogue is filed under Scenes.Level, with a single 2 s line.
                    sceneName = Scenes.Level,
                    dialogue = new[] { new Dialogue { id = "train.grab_bananas_entry", dialogueLines = new[] { Clip("Audrey_GrabBananas", 2) } } }
                }
            };
            // One-liners keyed by character name and event name, each a single clip of 1 s.
            data.characterOneLiners = new[]
            {
                new CharacterOneLiners
                {
                    characterName = "Audrey",
                    oneLiners = new[]
                    {
                        new OneLiner { eventName = "TakeDamage", dialogueLines = new[] { Clip("Audrey_Ouch", 1) } },
                        new OneLiner { eventName = "Detected", dialogueLines = new[] { Clip("Audrey_Detected", 1) } },
                    }
                },
                new CharacterOneLiners
                {
                    characterName = "Agent",
                    oneLiners = new[] { new OneLiner { eventName = "Spot", dialogueLines = new[] { Clip("Agent_Huh", 1) } } }
                },
            };
            return data;
        }

        // ----- helpers -----

        public static T Add<T>(string name, Transform parent = null, Vector3 localPosition = default) where T : Component
        {
            // Each call makes a fresh GameObject.
            var go = new GameObject(name);
            // A null parent leaves it at the scene root; false keeps the local values rather than
            // world ones.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            // Every GameObject already carries a Transform, so asking for one returns it instead
            // of adding a second.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static Transform Child(string name, Transform parent, Vector3 localPosition, Quaternion? localRotation = null)
        {
            Transform t = Add<Transform>(name, parent, localPosition);
            // With no rotation given the child is left unrotated.
            t.localRotation = localRotation ?? Quaternion.identity;
            return t;
        }

        /// <summary>
        /// Builds the object with Add at the root and turns it into a prefab in one step.
        /// </summary>
        public static T Prefab<T>(string name) where T : Component => Engine.MakePrefab(Add<T>(name));

        /// <summary>
        /// A silent mono clip at 1000 Hz, so its sample count is seconds times 1000, truncated: 0.3
        /// s gives 300 samples, 2 s gives 2000.
        /// </summary>
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }
}
