/*
 * Drives the zone reveal cutscene and the share-screen poses. StartAnim resets the scene through
 * Clean, shows the reward (relic, cat, chest or bell by type) and starts a 7-second timeline that
 * Update advances. On that timeline the boat slides in or its spAnim progresses, the reveal stone
 * moves from x -5.3 to 0, and the sea tiles scroll while ripple and parallax speeds ease down.
 * With 2.5 seconds left the zone waits for a click and blinks an exclamation particle over the
 * reward; the click returns to the main UI, cleans up and refreshes the zone. StartMiniAnim is a
 * 4-second boat slide that returns to main by itself.
 */
using UnityEngine;

public class Zone : MonoBehaviour {

    private const float maxAnimTime = 7.0f;
    private const float maxMiniAnimTime = 4.0f;
    /// <summary>
    /// Boat x position at the start of both animations.
    /// </summary>
    private const float boatInitial = 6.0f;
    public Transform revealStone;
    public BoatSlot revealCat;
    private Cat currentCat;
    public Transform revealChestTr;
    public Transform revealBellTr;
    public SpriteRenderer revealChest;
    public SpriteRenderer[] revealBell;
    public SpriteRenderer revealRelic;
    private Transform prize;
    public AnimationCurve boatMove;
    public AnimationCurve stoneMove;

    public Transform[] sea;
    public WaterRipplesFX[] water;

    /// <summary>
    /// Both timers count down in seconds; zero or below means that animation is idle.
    /// </summary>
    private float animTime = -1.0f;
    private float miniAnimTime = -1.0f;
    public bool waitingPick = false;

    /// <summary>
    /// Picks the exclamation position and decides whether a click reports the bell quest.
    /// </summary>
    private int lastRewardType = 0;

    public Transform shareBottleDiscover;
    public SpriteRenderer shareRelic;
    public BoatSlot shareCat;
    public DuneFX duneFX;
    public Transform[] shareObjects;
    public Transform[] shareObjectsPosition;
    public WaterHeightmapFX waterheight;

    public void StartAnim(int _rewardType, int _extraInfo) {
        lastRewardType = _rewardType;
        
        // Clean zeroes animTime, so it must run before the timer is set, and it resets the boat
        // transform that the lines below then shrink and lower.
        Clean();
        animTime = maxAnimTime;
        revealStone.transform.position = new Vector3(0f, revealStone.transform.position.y, 0f);

        if(GameControl.instance.boat.spAnim == null) {
            GameControl.instance.boat.transform.localScale = Vector3.one * 0.8f;
            GameControl.instance.boat.transform.position += Vector3.up * (-0.45f);
        }else {
            GameControl.instance.boat.spAnim.Init();
        }

        switch(_rewardType) {
            case 0: //Relic
                RelicMeta relicMeta = GeneralStats.idRelics[_extraInfo];
                revealRelic.sprite = relicMeta.sprite;
                revealRelic.enabled = true;
                break;
            case 1: //Cat
                CatMeta catMeta = GeneralStats.idCats[_extraInfo];
                currentCat = SailorPool.GetCat(catMeta);
                currentCat.freezeAnims = false;
                currentCat.StartExpression(Cat.CatExpressions.Stranded, -1);
                revealCat.SetupCat(currentCat);
                break;
            case 2: //Chest
                revealChest.enabled = true;
                break;
            case 3: //Bell
                foreach(SpriteRenderer sr in revealBell) {
                    sr.enabled = true;
                }
                break;
        }
        // Runs one step right away so curves position everything without waiting for Unity's next
        // Update; this also overwrites the stone position set above.
        Update();

    }

    public void StartMiniAnim() {
        Clean();
        miniAnimTime = maxMiniAnimTime;
        Update();
        // Set after the first step.
        UIController.uiState = UIState.AnimationStatic;
    }

    public void Clean() {
        animTime = 0.0f;
        GameControl.instance.boat.transform.localScale = Vector3.one;
        GameControl.instance.boat.transform.position = Vector3.zero;
        if(sea != null && sea.Length > 1) {
            // The width is measured before moving; tiles at 3 and -7 give a width of 10, so tile 1
            // goes to -10.
            float waterSize = Mathf.Abs(sea[0].position.x - sea[1].position.x);
            sea[0].position = new Vector3(0f, sea[0].position.y, 0f);
            sea[1].position = new Vector3(-waterSize, sea[0].position.y, 0f);
        }
        revealStone.transform.position = new Vector3(-5.3f, revealStone.transform.position.y, 0f);
        if(currentCat != null) {
            SailorPool.ReturnCat(currentCat);
            currentCat = null;
        }
        revealRelic.enabled = false;
        revealChest.enabled = false;
        waitingPick = false;
        foreach(SpriteRenderer sr in revealBell) {
            sr.enabled = false;
        }
    }

    private float rockIdle = 0f;
    /// <summary>
    /// The phase advances 3 radians per second and wraps at 2π; because the sine uses 5 times the
    /// phase, the wrap causes no jump. X and Y scale swing in opposite directions between 0.925 and
    /// 1.075, times the Z scale, so the squash keeps the base size.
    /// </summary>
    private float IdleExcited(Transform _t, float _idleTime) {
        float localScaleZ = _t.localScale.z;
        _idleTime = _idleTime + Time.deltaTime * 3;
        if(_idleTime > 2 * Mathf.PI) {
            _idleTime = _idleTime % (2 * Mathf.PI);
        }
        float sin = (Mathf.Sin(_idleTime * 5) + 1) / 2;
        Vector3 newSc = new Vector3(localScaleZ * Mathf.Lerp(.925f, 1.075f, sin), localScaleZ * Mathf.Lerp(1.075f, .925f, sin), localScaleZ);
        _t.localScale = newSc;
        return _idleTime;
    }

    private float exclTime = 0f;

    void Update() {
        if(animTime > 0f || waitingPick) {
            if(revealChest.enabled) {
                rockIdle = IdleExcited(revealChestTr, rockIdle);
            }
            if(revealBell[0].enabled) {
                rockIdle = IdleExcited(revealBellTr, rockIdle);
            }
        }
        if(animTime > 0) {
            animTime -= Time.deltaTime;
            if(GameControl.instance.boat.spAnim == null) {
                Vector3 boatPos = GameControl.instance.boat.transform.position;
                // The curve input is elapsed/5, so it reaches 1 after 5 seconds and 1.4 at the
                // end; LerpUnclamped lets the curve overshoot x 1.
                boatPos.x = Mathf.LerpUnclamped(boatInitial, 1.0f, boatMove.Evaluate((maxAnimTime - animTime) / 5));
                GameControl.instance.boat.transform.position = boatPos;
            }else {
                GameControl.instance.boat.spAnim.Prog((maxAnimTime - animTime) / 5);
            }

            // The stone curve input starts at 2.5 seconds elapsed and reaches 1 at 5.5 seconds; at
            // 4 seconds elapsed it is 0.5.
            float stoneProg = stoneMove.Evaluate((maxAnimTime - animTime - 2.5f) / 3);
            revealStone.transform.position = new Vector3(Mathf.LerpUnclamped(-5.3f, 0.0f, stoneProg), revealStone.transform.position.y, 0f);
            // The sea scrolls at 4 units per second, slowing to a stop as the stone arrives.
            float waterMove = (4 * Time.deltaTime) * (1 - stoneProg);


            if(sea != null && sea.Length > 1) {

                float waterSize = Mathf.Abs(sea[0].position.x - sea[1].position.x);
                foreach(Transform seaPart in sea) {
                    seaPart.position += Vector3.right * waterMove;
                    // A tile passing x >= width jumps back two widths so the pair tiles endlessly;
                    // with width 10, a tile at 10.2 goes to -9.8.
                    if(seaPart.position.x >= waterSize) {
                        seaPart.position -= Vector3.right * (waterSize * 2f);
                    }
                }
            }
            if(water != null && GameControl.instance.boat.spAnim == null) {
                foreach(WaterRipplesFX rip in water) {
                    rip.vel = Mathf.Lerp(.6f, .1f, stoneProg);
                }
            }
            if(GameControl.instance.boat.spAnim == null) {
                ParallaxFX.globalSpeed = Mathf.Lerp(GameControl.instance.boat.animSpeed, 1.0f, stoneProg);
            }

            if(animTime <= 2.5f) {
                if(!waitingPick) {
                    // Starting at 0.4 makes the first exclamation burst fire on the next frame's
                    // crossing.
                    exclTime = .4f;
                }
                waitingPick = true;
            }
        }
        if(miniAnimTime > 0) {
            miniAnimTime -= Time.deltaTime;
            Vector3 boatPos = GameControl.instance.boat.transform.position;
            // Input is normalized over the full 4 seconds and the target is x 0 instead of 1.
            boatPos.x = Mathf.LerpUnclamped(boatInitial, 0.0f, boatMove.Evaluate((maxMiniAnimTime - miniAnimTime) / maxMiniAnimTime));
            GameControl.instance.boat.transform.position = boatPos;
            if(miniAnimTime <= 0.0f) {
                UIController.instance.EnterMain();
            }
        }
        // Clean clears waitingPick, so one click is handled once; the zone is refreshed and the
        // rod grabbed only after cleanup.
        if(waitingPick && Input.GetMouseButtonDown(0)) {
            MelvovexAudio.WEvent("map_animation_end");
            if(lastRewardType == 3) {
                DailySystem.QuestEvent(QuestType.OpenBell, 1);
            }
            CatExpressionsCentral.instance.exclam.Clear();
            UIController.instance.EnterMain();
            Clean();
            GameControl.instance.RefreshZone(GeneralStats.currentZone.content);
            GameControl.instance.fishing.GrabRod();
        }

        //Exclam handling
        if(waitingPick){
            Vector3 exclamPos = Vector3.zero;
            // Types without a case, including relic, leave the exclamation at the world origin.
            switch(lastRewardType) {
                case 1:
                    exclamPos = revealCat.transform.position + new Vector3(0.682f, 1.358f, 0f);
                    break;
                case 2:
                    exclamPos = revealChestTr.transform.position + new Vector3(0.614136f, 1.31842f, 0f);
                    break;
                case 3:
                    exclamPos = revealBellTr.position + new Vector3(0.6276242f, 1.125831f, 0f);
                    break;
            }

            CatExpressionsCentral.instance.exclam.transform.position = exclamPos;

            float pastExclTimer = exclTime;
            // exclTime cycles through 0–0.8 seconds and emits each time it crosses 0.4, giving one
            // burst every 0.8 seconds.
            exclTime = (exclTime + Time.deltaTime) % 0.8f;
            if(pastExclTimer <= 0.4f && exclTime > 0.4f) {
                exclamPos.x += revealStone.transform.position.x;
                ParticleSystem.VelocityOverLifetimeModule vel = CatExpressionsCentral.instance.exclam.velocityOverLifetime;
                vel.enabled = false;
                ParticleSystem.MainModule m = CatExpressionsCentral.instance.exclam.main;
                // One particle with a 0.4-second life in local space and no velocity over lifetime
                // shows at the emitter for half of each cycle.
                m.simulationSpace = ParticleSystemSimulationSpace.Local;
                m.startLifetime = .4f;
                CatExpressionsCentral.instance.exclam.Emit(1);
            }
        }
    }

    /// <summary>
    /// Copies the stone pose and each share object's pose from its matching marker;
    /// shareObjectsPosition needs at least as many entries as shareObjects.
    /// </summary>
    private void PrepareShare() {

        revealStone.transform.position = shareBottleDiscover.position;
        revealStone.transform.localScale = shareBottleDiscover.localScale;

        for(int i = 0; i < shareObjects.Length; i++) {
            shareObjects[i].position = shareObjectsPosition[i].position;
            shareObjects[i].localScale = shareObjectsPosition[i].localScale;
        }
    }

    public void PrepareShareRelic(RelicMeta relic) {
        PrepareShare();

        shareRelic.sprite = relic.sprite;
        shareRelic.enabled = true;
    }

    public void PrepareShareCat(CatMeta cat) {
        PrepareShare();

        Cat catScript = SailorPool.GetCat(cat);
        // Frozen animations keep the cat still for the share image; CleanShare returns it to the
        // pool.
        catScript.freezeAnims = true;
        shareCat.SetupCat(catScript);

    }

    public void PrepareShareSkin(CatMeta catMeta, SkinMeta skinMeta) {
        PrepareShare();

        Cat catScript = SailorPool.GetCat(catMeta);
        catScript.freezeAnims = true;
        shareCat.SetupCat(catScript);

        Skin skin = SailorPool.GetSkin(skinMeta);
        catScript.SetupSkin(skin);
        // The skinned cat is also moved to the "GUI" layer.
        catScript.SetupLayer("GUI");

    }

    /// <summary>
    /// Only the share cat is returned to the pool and unlinked; the relic sprite and object poses
    /// are left as set.
    /// </summary>
    public void CleanShare() {
        if(shareCat != null && shareCat.cat != null) {
            SailorPool.ReturnCat(shareCat.cat);
            shareCat.cat = null;
        }
    }

}
