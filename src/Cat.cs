/*
 * Drives a cat character built from separate sprite renderers for body, arms, ears, eyes and
 * mouth, plus a mesh and Spine tail, and an optional Skin overlay that it keeps in step with. Each
 * frame, Update first handles deferred skin requests flagged in setupSkin and foldSkin, then
 * applies a squash-and-stretch breathing pulse to the local scale and runs the expression state
 * machine. Expressions are CatExpression objects created lazily into an array indexed by the enum;
 * StartExpression finishes the old one and sets up the new one, and ManageExpressions updates it,
 * runs the blink timer and swaps eye and mouth sprites. Tint, sink level and greyscale are written
 * into per-renderer MaterialPropertyBlocks made once in Awake, pushed to the renderers by
 * SetPropertyBlocks, then forwarded to the skin.
 */
using UnityEngine;

public class Cat : MonoBehaviour
{
    /// <summary>
    /// Every value except None is cast to int and used as an index into the 15-entry expressions
    /// array, so the order and count here must match InitializeExpressions; None (-1) only marks
    /// that nothing has started yet and cannot be started itself.
    /// </summary>
    public enum CatExpressions
    {
      Normal,
      Happy,
      Dizzy,
      Satisfied,
      Shy,
      Love,
      Marvel,
      Effort,
      Effort2,
      Surprise,
      Discover,
      Stranded,
      StrandedAnim,
      MarvelAnim,
      HappyAnim,
      None = -1
    }

    [HideInInspector]
    public CatMeta meta;

    /// <summary>
    /// Each renderer is paired with a MaterialPropertyBlock, so per-cat shader values are set on
    /// the block and applied with SetPropertyBlock rather than by editing the shared material.
    /// </summary>
    public SpriteRenderer bodyRend;
    MaterialPropertyBlock bodyRendBlock;
    public SpriteRenderer armLRend;
    MaterialPropertyBlock armLRendBlock;
    public SpriteRenderer armRRend;
    MaterialPropertyBlock armRRendBlock;
    public SpriteRenderer earLRend;
    MaterialPropertyBlock earLRendBlock;
    public SpriteRenderer earRRend;
    MaterialPropertyBlock earRRendBlock;
    public MeshRenderer tailRend;
    public SpriteRenderer eyeLRend;
    MaterialPropertyBlock eyeLRendBlock;
    public SpriteRenderer eyeRRend;
    MaterialPropertyBlock eyeRRendBlock;
    public SpriteRenderer mouthRend;
    MaterialPropertyBlock mouthRendBlock;
    public Spine.Unity.SkeletonAnimation tailSkeleton;
    public TailReplacerFX tailReplacer;
    MaterialPropertyBlock tailRendBlock;
    /// <summary>
    /// Idle reads this flag once, adds 17 to the base scale for that frame and then clears it.
    /// </summary>
    public bool isQuitCat;
    public Color tailColor;
    public float tailU;
    public float tailV;
    public Skin skin;

    /// <summary>
    /// Offsets added to the base passed to SetupOrder, back to front: with a base of 20 the tail
    /// draws at 21, ears at 24, body at 26, eyes at 28, mouth at 31 and arms at 34.
    /// </summary>
    const int tailPos = 1;
    public const int bodyUnderPos = 2;
    const int earsPos = 4;
    const int bodyPos = 6;
    const int facePos = 8;
    public const int bodyOverPos = 9;
    const int mouthPos = 11;
    public const int armsPos = 14;
    public const int armsOverPos = 16;

    [HideInInspector]
    public int currentPos = 0;
    [HideInInspector]
    public bool freezeAnims = false;
    [HideInInspector]
    public Vector3 originalLArm;
    [HideInInspector]
    public Vector3 originalRArm;
    /// <summary>
    /// Skin displaced by SetupSkin, kept so CancelSkinPreview can put it back or DeletePreviousSkin
    /// can discard it.
    /// </summary>
    Skin previousSkin;

    public bool isManiqui = false;

    /// <summary>
    /// TintColor does nothing when asked for this colour again; it starts as white.
    /// </summary>
    Color lastColor = Color.white;

    /// <summary>
    /// Set by ForceIdleTime so that Start keeps the given phase instead of picking a random one.
    /// </summary>
    bool forcedInitialTime = false;

    /// <summary>
    /// Stores the arms' starting local positions, starts the Normal expression unless frozen, then
    /// builds every property block once; each block is seeded from the renderer's current block so
    /// values already on it are kept.
    /// </summary>
    public void Awake()
    {
        if (armLRend != null) {

            originalLArm = armLRend.transform.localPosition;
        }
        if (armRRend != null) {

            originalRArm = armRRend.transform.localPosition;
        }
        if (!freezeAnims) {
            StartExpression(CatExpressions.Normal, -1f);
        }
        // The guard makes the blocks get built only once even though Awake is public and can be
        // called again.
        if (!inited) {
            inited = true;
            bodyRendBlock = new MaterialPropertyBlock();
            if (bodyRend != null) bodyRend.GetPropertyBlock(bodyRendBlock);
            armRRendBlock = new MaterialPropertyBlock();
            if (armRRend != null) armRRend.GetPropertyBlock(armRRendBlock);
            armLRendBlock = new MaterialPropertyBlock();
            if (armLRend != null) armLRend.GetPropertyBlock(armLRendBlock);
            earRRendBlock = new MaterialPropertyBlock();
            if (earRRend != null) earRRend.GetPropertyBlock(earRRendBlock);
            earLRendBlock = new MaterialPropertyBlock();
            if (earLRend != null) earLRend.GetPropertyBlock(earLRendBlock);
            eyeRRendBlock = new MaterialPropertyBlock();
            eyeRRend.GetPropertyBlock(eyeRRendBlock);
            eyeLRendBlock = new MaterialPropertyBlock();
            eyeLRend.GetPropertyBlock(eyeLRendBlock);
            mouthRendBlock = new MaterialPropertyBlock();
            if (mouthRend != null) mouthRend.GetPropertyBlock(mouthRendBlock);
            tailRendBlock = new MaterialPropertyBlock();
            // The tail's UV offset and colour come from the inspector fields and are written and
            // applied only here.
            if (tailRend != null) {
                tailRend.GetPropertyBlock(tailRendBlock);
                tailRendBlock.SetFloat("_UVX", tailU);
                tailRendBlock.SetFloat("_UVY", tailV);
                tailRendBlock.SetColor("_Color", tailColor);
                tailRend.SetPropertyBlock(tailRendBlock);
            }
        }
    }

    bool inited = false;

    /// <summary>
    /// Syncs the attached skin with the slot's meta: with no skin in the meta the current one is
    /// deleted; with a different one the old is deleted and a pooled skin for the meta is set up
    /// against the slot; with the same meta nothing changes.
    /// </summary>
    public void Refresh(BoatSlot _slot)
    {
        if (_slot.meta.skin == null)
        {
            if (skin != null)
            {
                skin.Delete();
            }
        }else if(skin == null || skin.meta != _slot.meta.skin)
        {
            if (skin != null)
            {
                skin.Delete();
            }
            this.skin = SailorPool.GetSkin(_slot.meta.skin);
            SetupSkin(skin, _slot);
        }
    }

    /// <summary>
    /// Gives each cat a random starting phase in [0, 2π), so several cats do not pulse in step.
    /// </summary>
    public void Start()
    {
        if (!forcedInitialTime)
        {
            idleTime = UnityEngine.Random.Range(0, Mathf.PI * 2);
        }
    }

    float idleTime = 0f;

    BoatSlot lastSlot;

    /// <summary>
    /// The skin request flags are cleared before acting, so each request runs once on the next
    /// frame after it is set.
    /// </summary>
    public void Update()
    {
        if (foldSkin)
        {
            foldSkin = false;
            if (skin != null)
            {
                skin.Fold();
            }
        }
        if (setupSkin)
        {
            setupSkin = false;
            if (skin != null)
            {
                SetupOrder(currentPos);
                SetupSkin(skin);
            }
        }
        if (UnityEngine.Application.isPlaying)
        {
            if (!freezeAnims)
            {
                // prevExpression holds the last started expression; these four use the faster,
                // wider IdleExcited pulse.
                if (prevExpression == CatExpressions.Effort2 ||
                    prevExpression == CatExpressions.Stranded ||
                    prevExpression == CatExpressions.HappyAnim ||
                    prevExpression == CatExpressions.Discover)
                {
                    // The base scale comes from z, because both pulse methods change only x and y,
                    // so z keeps the base and the pulse does not drift from frame to frame.
                    IdleExcited(transform.localScale.z);
                }
                else
                {
                    Idle(transform.localScale.z);
                }

                ManageExpressions();
            }

            // The tail skeleton's enabled state mirrors !freezeAnims and is only assigned when it
            // differs.
            if (tailSkeleton != null && tailSkeleton.enabled != !freezeAnims)
            {
                tailSkeleton.enabled = !freezeAnims;
            }
        }
    }

    /// <summary>
    /// Sets the pulse phase, stops Start from randomising it, and starts Normal with a one-second
    /// timer, after which ManageExpressions restarts Normal with no timer; the next blink comes
    /// after one second.
    /// </summary>
    public void ForceIdleTime(float time)
    {
        idleTime = time;
        forcedInitialTime = true;
        StartExpression(CatExpressions.Normal, 1f);
        prevExpression = expression;
        blinkTime = 1f;
    }

    public float GetIdleTime()
    {
        return idleTime;
    }

    bool isGreyscale = false;

    /// <summary>
    /// Blink state: blinkTime counts down, scaled by the expression's blink rate; open is the
    /// target eye state; lastBlink alternates to allow double blinks; openProg eases between 0 and
    /// 1.
    /// </summary>
    CatExpression currentExpression;
    float blinkTime = 0f;
    /// <summary>
    /// Used as a probability, not a time: when open eyes close, there is a 0.1 chance they stay
    /// shut for 2 seconds instead of 0.1.
    /// </summary>
    const float blinkTimeMax = 0.1f;

    bool open = true;
    bool lastBlink = false;
    float openProg = 1f;

    Sprite[] normalEyes;
    Sprite normalMouth;

    /// <summary>
    /// One object per enum value, created once and reused, so fields an expression set in an
    /// earlier run are still there when it starts again.
    /// </summary>
    CatExpression[] expressions;

    public bool setupSkin;
    public bool foldSkin;

    /// <summary>
    /// Seconds left before falling back to Normal; a negative value means no time limit.
    /// </summary>
    float expressionTime = -1f;

    /// <summary>
    /// Public, so assigning a value that differs from prevExpression makes ManageExpressions start
    /// it, with no time limit, on the next frame.
    /// </summary>
    public CatExpressions expression = CatExpressions.None;

    /// <summary>
    /// Only acts when the requested mode differs from whether Effort2 is current, so repeated calls
    /// do not restart it, and turning the mode off only replaces Effort2 with Normal.
    /// </summary>
    public void ExcitedMode(bool _mode)
    {
        if (_mode != (prevExpression == CatExpressions.Effort2))
        {
            StartExpression(_mode ? CatExpressions.Effort2 : CatExpressions.Normal, -1f);
        }
    }

    CatExpressions prevExpression = CatExpressions.None;

    /// <summary>
    /// The phase advances 0.75 rad/s and the pulse uses sin(5·phase), so one cycle takes about
    /// 2π/3.75 ≈ 1.7 s; x goes from 0.99 to 1.01 of the base while y goes the other way. Because 5
    /// is a whole number, wrapping the phase at 2π does not cause a jump.
    /// </summary>
    void Idle(float _baseScale)
    {
        if (isQuitCat)
        {
            // z is written back below, so these extra 17 units become the new base for every later
            // frame, not just this one.
            _baseScale = _baseScale + 17;
        }

        isQuitCat = false;

        idleTime += Time.deltaTime * 0.75f;
        if (idleTime > Mathf.PI * 2) {
            idleTime = idleTime % (Mathf.PI * 2);
        }

        float prog = (Mathf.Sin(idleTime * 5) + 1) / 2;

        Vector3 scl = new Vector3(_baseScale * Mathf.Lerp(0.99f, 1.01f, prog), _baseScale * Mathf.Lerp(1.01f, 0.99f, prog), _baseScale);
        transform.localScale = scl;
    }

    /// <summary>
    /// Same pulse as Idle, but the phase advances 3 rad/s (a cycle of about 0.42 s) and the range
    /// is ±7.5% instead of ±1%.
    /// </summary>
    void IdleExcited(float _baseScale)
    {
        idleTime += Time.deltaTime * 3f;
        if (idleTime > Mathf.PI * 2)
        {
            idleTime = idleTime % (Mathf.PI * 2);
        }

        float prog = (Mathf.Sin(idleTime * 5) + 1) / 2;

        Vector3 scl = new Vector3(_baseScale * Mathf.Lerp(0.925f, 1.075f, prog), _baseScale * Mathf.Lerp(1.075f, 0.925f, prog), _baseScale);
        transform.localScale = scl;
    }

    /// <summary>
    /// A different attached skin is folded and kept as previousSkin so a preview can be undone;
    /// passing null detaches the current skin that way and leaves none. The new skin is parented
    /// under the cat and given its order, greyscale state and sink level, using the slot's level
    /// when there is a slot.
    /// </summary>
    public void SetupSkin(Skin _skin, BoatSlot _slot = null)
    {
        if (skin != _skin && skin != null)
        {
            skin.Fold();
            previousSkin = skin;
            skin = null;
        }

        skin = _skin;

        if (_skin != null)
        {
            _skin.transform.SetParent(transform);
            _skin.SetupCat(this);
            _skin.SetupOrder(currentPos, _slot);
            _skin.GreyScale(isGreyscale);
            if (_slot != null)
            {
                _skin.SunkLevel(_slot.sunk);
            }
            else
            {
                _skin.SunkLevel(10f);
            }

        }
    }

    /// <summary>
    /// Remembers the slot for CancelSkinPreview and the base for later calls. With base 100 and a
    /// main slot, the body sorts at 106, eyes at 108 and arms at 114 + 5 = 119.
    /// </summary>
    public void SetupOrder(int _base, BoatSlot _slot = null)
    {
        lastSlot = _slot;
        currentPos = _base;
        bodyRend.sortingOrder = bodyPos + _base;
        armLRend.sortingOrder = armsPos + _base;
        armRRend.sortingOrder = armsPos + _base;

        if (_slot != null)
        {
            if (_slot.main)
            {
                armLRend.sortingOrder += 5;
                armRRend.sortingOrder += 5;
            }
        }

        if (earLRend != null)
        {
            earLRend.sortingOrder = earsPos + _base;
        }
        if (earRRend != null)
        {
            earRRend.sortingOrder = earsPos + _base;            
        }
        if (tailRend != null)
        {
            tailRend.sortingOrder = tailPos + _base;
        }
        eyeLRend.sortingOrder = facePos + _base;
        eyeRRend.sortingOrder = facePos + _base;
        if (mouthRend != null)
        {
            mouthRend.sortingOrder = mouthPos + _base;
        }

        if (skin != null)
        {
            skin.SetupOrder(_base, _slot);
        }
    }

    /// <summary>
    /// Turns the cat black through TintColor and freezes its animations.
    /// </summary>
    public void SetLocked()
    {
        TintColor(Color.black);
        freezeAnims = true;
    }

    public void SetupLayer(string _layer)
    {
        bodyRend.sortingLayerName = _layer;
        armLRend.sortingLayerName = _layer;
        armRRend.sortingLayerName = _layer;
        if (earLRend != null)
        {
            earLRend.sortingLayerName = _layer;
        }
        if (earRRend != null)
        {
            earRRend.sortingLayerName = _layer;
        }
        if (tailRend != null)
        {
            tailRend.sortingLayerName = _layer;
        }
        eyeLRend.sortingLayerName = _layer;
        eyeRRend.sortingLayerName = _layer;
        if (mouthRend != null)
        {
            mouthRend.sortingLayerName = _layer;
        }

        if (skin != null)
        {
            skin.SetupLayer(_layer);
        }
    }

    /// <summary>
    /// Body and arms are applied unchecked, so those renderers must be assigned; the other parts
    /// are optional.
    /// </summary>
    void SetPropertyBlocks()
    {
        bodyRend.SetPropertyBlock(bodyRendBlock);
        armLRend.SetPropertyBlock(armLRendBlock);
        armRRend.SetPropertyBlock(armRRendBlock);
        if (earLRend != null) earLRend.SetPropertyBlock(earLRendBlock);
        if (earRRend != null) earRRend.SetPropertyBlock(earRRendBlock);
        if (tailRend != null) tailRend.SetPropertyBlock(tailRendBlock);
        if (eyeLRend != null) eyeLRend.SetPropertyBlock(eyeLRendBlock);
        if (eyeRRend != null) eyeRRend.SetPropertyBlock(eyeRRendBlock);
        if (mouthRend != null) mouthRend.SetPropertyBlock(mouthRendBlock);
    }

    /// <summary>
    /// Writes _Color2 into every block, including those of absent renderers, which Awake still
    /// creates; only present renderers receive it. Relies on Awake having built the blocks.
    /// </summary>
    public void TintColor(Color _color)
    {        
        if (_color != lastColor)
        {
            bodyRendBlock.SetColor("_Color2", _color);
            armLRendBlock.SetColor("_Color2", _color);
            armRRendBlock.SetColor("_Color2", _color);
            earLRendBlock.SetColor("_Color2", _color);
            earRRendBlock.SetColor("_Color2", _color);
            eyeLRendBlock.SetColor("_Color2", _color);
            eyeRRendBlock.SetColor("_Color2", _color);
            mouthRendBlock.SetColor("_Color2", _color);
            tailRendBlock.SetColor("_Color2", _color);
            SetPropertyBlocks();
            if (skin != null)
            {
                skin.TintColor(_color);
            }
            lastColor = _color;
        }
    }

    /// <summary>
    /// Unlike TintColor there is no check for an unchanged value, so each call reapplies every
    /// block.
    /// </summary>
    public void SunkLevel(float _level)
    {
        bodyRendBlock.SetFloat("_Sunken", _level);
        armLRendBlock.SetFloat("_Sunken", _level);
        armRRendBlock.SetFloat("_Sunken", _level);
        earLRendBlock.SetFloat("_Sunken", _level);
        earRRendBlock.SetFloat("_Sunken", _level);
        eyeLRendBlock.SetFloat("_Sunken", _level);
        eyeRRendBlock.SetFloat("_Sunken", _level);
        mouthRendBlock.SetFloat("_Sunken", _level);
        tailRendBlock.SetFloat("_Sunken", _level);
        SetPropertyBlocks();
        if (skin != null)
        {
            skin.SunkLevel(_level);
        }
    }

    /// <summary>
    /// The flag is remembered so that a skin attached later through SetupSkin gets the same
    /// greyscale state.
    /// </summary>
    public void GreyScale(bool _greyScale)
    {
        isGreyscale = _greyScale;
        bodyRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        armLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        armRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        earLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        earRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        eyeLRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        eyeRRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        mouthRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        tailRendBlock.SetFloat("_Greyscale", _greyScale ? 1 : 0);
        SetPropertyBlocks();
        if (skin != null)
        {
            skin.GreyScale(_greyScale);
        }
    }

    /// <summary>
    /// The tail is a MeshRenderer without maskInteraction, so its material on tailReplacer is
    /// swapped between the masked and plain tail materials instead, and its block is reapplied
    /// afterwards.
    /// </summary>
    public void SetupInteractionWithMask(bool _interaction)
    {
        SetSpriteMaskInteraction(bodyRend, _interaction);
        SetSpriteMaskInteraction(armLRend, _interaction);
        SetSpriteMaskInteraction(armRRend, _interaction);
        if (earLRend != null) SetSpriteMaskInteraction(earLRend, _interaction);
        if (earRRend != null) SetSpriteMaskInteraction(earRRend, _interaction);
        SetSpriteMaskInteraction(eyeLRend, _interaction);
        SetSpriteMaskInteraction(eyeRRend, _interaction);
        if (mouthRend != null) SetSpriteMaskInteraction(mouthRend, _interaction);
        if (tailRend != null)
        {
            tailReplacer.material = _interaction ? CatExpressionsCentral.instance.tailMaterialMasked : CatExpressionsCentral.instance.tailMaterial;
            tailRend.SetPropertyBlock(tailRendBlock);
        }

        if (skin != null)
        {
            skin.SetupInteractionWithMask(_interaction);
        }
    }

    void SetSpriteMaskInteraction(SpriteRenderer spriteRenderer, bool _interaction)
    {
        spriteRenderer.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
    }

    /// <summary>
    /// After the skin goes back to the pool, visibility is recomputed with no skin, so every cat
    /// part is shown again.
    /// </summary>
    public void DeleteSkin()
    {
        if (skin != null)
        {
            skin.Fold();
            SailorPool.ReturnSkin(skin);
            skin = null;
        }
        SetupCatPartsVisibility(null);
    }

    /// <summary>
    /// Reattaches previousSkin with the slot last given to SetupOrder; when previousSkin is null
    /// this just detaches the current skin.
    /// </summary>
    public void CancelSkinPreview()
    {
        SetupSkin(previousSkin, lastSlot);
        previousSkin = null;
        SetupCatPartsVisibility(null);
    }

    /// <summary>
    /// The skin's meta is told it was removed before the skin is folded and returned to the pool.
    /// </summary>
    public void DeletePreviousSkin()
    {
        if (previousSkin != null)
        {
            previousSkin.meta.Removed();
            previousSkin.Fold();
            SailorPool.ReturnSkin(previousSkin);
            previousSkin = null;
        }
        SetupCatPartsVisibility(null);
    }

    /// <summary>
    /// A passed skin takes precedence, null falls back to the attached skin, and with no skin at
    /// all nothing is hidden; body and eyes are never hidden here.
    /// </summary>
    public void SetupCatPartsVisibility(Skin _skin = null)
    {
        bool hideHands = _skin != null ? _skin.hideHands : (skin != null && skin.hideHands);
        bool hideEars = _skin != null ? _skin.hideEars : (skin != null && skin.hideEars);
        bool hideTail = _skin != null ? _skin.hideTail : (skin != null && skin.hideTail);
        bool hideMouth = _skin != null ? _skin.hideMouth : (skin != null && skin.hideMouth);

        armLRend.enabled = !hideHands;
        armRRend.enabled = !hideHands;
        if (earLRend != null) earLRend.enabled = !hideEars;
        if (earRRend != null) earRRend.enabled = !hideEars;
        if (tailRend != null) tailRend.enabled = !hideTail;
        if (mouthRend != null) mouthRend.enabled = !hideMouth;
    }

    /// <summary>
    /// The next blink is set 0 to 3 s away. The old expression's Finish runs before the new one's
    /// Setup, so Dizzy can reset eye rotation. Setting both expression and prevExpression keeps
    /// ManageExpressions from restarting it.
    /// </summary>
    public void StartExpression(CatExpressions _expression, float _time)
    {
        blinkTime = Random.value * 3f;
        InitializeExpressions();
        this.expressionTime = _time;
        if (currentExpression != null)
        {
            currentExpression.Finish(this);
        }
        currentExpression = expressions[(int)_expression];
        currentExpression.Setup(this);
        this.expression = _expression;
        prevExpression = _expression;
    }

    /// <summary>
    /// Freezes animation first, so the eyes reset here stay as they are: normal sprites, fully open
    /// and at uniform scale.
    /// </summary>
    public void CleanExpression()
    {
        freezeAnims = true;
        expression = CatExpressions.Normal;
        StartExpression(CatExpressions.Normal, -1);
        blinkTime = 1f;
        openProg = 1f;
        eyeLRend.sprite = normalEyes[0];
        eyeRRend.sprite = normalEyes[1];
        // Every axis is set to z, undoing the vertical squash from blinking while keeping the base
        // size.
        eyeLRend.transform.localScale = Vector3.one * eyeLRend.transform.localScale.z;
        eyeRRend.transform.localScale = Vector3.one * eyeRRend.transform.localScale.z;
        if (mouthRend != null)
        {
            mouthRend.sprite = normalMouth;
        }
    }

    /// <summary>
    /// On the first call the sprites the eyes and mouth show at that moment are kept as the normal
    /// ones.
    /// </summary>
    void InitializeExpressions()
    {
        if (expressions == null)
        {
            normalEyes = new Sprite[2];
            normalEyes[0] = eyeLRend.sprite;
            normalEyes[1] = eyeRRend.sprite;
            if (mouthRend != null)
            {
                normalMouth = mouthRend.sprite;
            }

            expressions = new CatExpression[15];
            expressions[(int)CatExpressions.Normal] = new NormalExpression();
            expressions[(int)CatExpressions.Happy] = new HappyExpression();
            expressions[(int)CatExpressions.Dizzy] = new DizzyExpression();
            expressions[(int)CatExpressions.Satisfied] = new SatisfiedExpression();
            expressions[(int)CatExpressions.Shy] = new ShyExpression();
            expressions[(int)CatExpressions.Love] = new LoveExpression();
            expressions[(int)CatExpressions.Marvel] = new MarvelExpression();
            expressions[(int)CatExpressions.Effort] = new EffortExpression();
            expressions[(int)CatExpressions.Effort2] = new Effort2Expression();
            expressions[(int)CatExpressions.Surprise] = new SurpriseExpression();
            expressions[(int)CatExpressions.Discover] = new DiscoverExpression();
            expressions[(int)CatExpressions.Stranded] = new StrandedExpression();
            expressions[(int)CatExpressions.StrandedAnim] = new StrandedAnimExpression();
            expressions[(int)CatExpressions.MarvelAnim] = new MarvelAnimExpression();
            expressions[(int)CatExpressions.HappyAnim] = new HappyAnimExpression();
        }
    }

    /// <summary>
    /// Per frame it restarts the expression if the field changed from outside, runs the timeout,
    /// calls the expression's Update, then handles blinking and eye and mouth sprites.
    /// </summary>
    void ManageExpressions()
    {
        InitializeExpressions();

        if (expression != prevExpression)
        {
            StartExpression(expression, -1f);
        }

        // For example, StartExpression(Happy, 2f) counts down to below zero after about two
        // seconds of frames, then Normal starts with no limit.
        if (expressionTime >= 0)
        {
            expressionTime -= Time.deltaTime;
            if (expressionTime < 0)
            {
                StartExpression(CatExpressions.Normal, -1f);
            }
        }

        if (currentExpression != null)
        {
            currentExpression.Update(this);

            // The blink rate scales the countdown: Love's 1.5 blinks faster, and expressions that
            // leave blink at 0 stop the timer.
            blinkTime -= Time.deltaTime * currentExpression.blink;

            if (!currentExpression.closed && blinkTime < 0)
            {
                if (open)
                {
                    if (Random.value < blinkTimeMax)
                    {
                        lastBlink = false;
                        blinkTime = 2f;
                    }
                    else
                    {
                        lastBlink = !lastBlink;
                        blinkTime = 0.1f;
                    }
                    open = false;
                }
                else
                {
                    // After a short blink, one reopening in five lasts only 0.2 s, giving a double
                    // blink; otherwise the eyes stay open 2 to 6 s.
                    if (lastBlink && Random.value < 0.2f)
                    {
                        blinkTime = 0.2f;
                    }
                    else
                    {
                        blinkTime = Random.Range(2, 6f);
                    }
                    open = true;
                }
            }

            // Closed expressions force the eyes shut; otherwise the eyes are open when the blink
            // state is open or the expression does not blink.
            bool openEyes = currentExpression.closed ? false : open || currentExpression.blink <= 0;

            // Eases toward the target: at 60 fps the factor is about 0.33, so each frame closes a
            // third of the remaining gap.
            openProg = Mathf.Lerp(openProg, openEyes ? 1 : 0, Time.deltaTime * 20);
            // Above 0.3 the open sprites show, squashed vertically by openProg (0.5 gives half
            // height); at or below it the closed sprites show at full scale.
            bool highOpenProg = openProg > 0.3f;

            if (highOpenProg)
            {
                eyeLRend.sprite = currentExpression.eyesReplacement != null ? currentExpression.eyesReplacement[0] : normalEyes[0];
                eyeRRend.sprite = currentExpression.eyesReplacement != null ? currentExpression.eyesReplacement[1] : normalEyes[1];
                // The height is taken from z rather than the current y, so repeated frames do not
                // compound the squash.
                eyeLRend.transform.localScale = new Vector3(eyeLRend.transform.localScale.x, openProg * eyeLRend.transform.localScale.z, eyeLRend.transform.localScale.z);
                eyeRRend.transform.localScale = new Vector3(eyeRRend.transform.localScale.x, openProg * eyeRRend.transform.localScale.z, eyeRRend.transform.localScale.z);
            }
            else
            {
                eyeLRend.sprite = currentExpression.closedEyesReplacement != null ? currentExpression.closedEyesReplacement[0] : CatExpressionsCentral.instance.eyesClosed[0];
                eyeRRend.sprite = currentExpression.closedEyesReplacement != null ? currentExpression.closedEyesReplacement[1] : CatExpressionsCentral.instance.eyesClosed[1];
                eyeLRend.transform.localScale = Vector3.one * eyeLRend.transform.localScale.z;
                eyeRRend.transform.localScale = Vector3.one * eyeRRend.transform.localScale.z;
            }

            if (mouthRend != null)
            {
                mouthRend.sprite = currentExpression.mouthReplacement != null ? currentExpression.mouthReplacement : normalMouth;
            }
        }
    }
}

/// <summary>
/// ManageExpressions reads these fields every frame: null replacements mean the normal sprites or
/// the shared closed eyes, closed forces the eyes shut, and blink scales the blink timer. Setup
/// runs on start, Update runs each frame and Finish runs when the expression is replaced.
/// </summary>
class CatExpression
{
    public Sprite[] eyesReplacement;
    public Sprite[] closedEyesReplacement;
    public Sprite mouthReplacement;
    public bool closed;
    public float blink;

    public virtual void Setup(Cat _cat)
    {

    }

    public virtual void Update(Cat _cat)
    {

    }

    public virtual void Finish(Cat _cat)
    {

    }
}

class NormalExpression : CatExpression
{
    public override void Setup(Cat _cat)
    {
        blink = 1;
    }
}

/// <summary>
/// Eyes stay shut and the mouth is open; Setup calls Update once so the toggle timer starts,
/// flipping mouthMode every 1.5 to 3 seconds.
/// </summary>
class HappyExpression : CatExpression
{
    float mouthTime;
    bool mouthMode = false;
    public override void Setup(Cat _cat)
    {
        closed = true;
        mouthMode = Random.value < 0.5f;
        Update(_cat);
        mouthReplacement = CatExpressionsCentral.instance.openMouth;
    }

    public override void Update(Cat _cat)
    {
        mouthTime -= Time.deltaTime;
        if (mouthTime <= 0)
        {
            mouthMode = !mouthMode;
            mouthTime = Random.Range(1.5f, 3f);
        }
    }
}

/// <summary>
/// Blink 0 keeps the eyes open while they spin at -80° per second around z; Finish puts the
/// rotation back when another expression replaces this one.
/// </summary>
class DizzyExpression : CatExpression
{
    public override void Setup(Cat _cat)
    {
        eyesReplacement = CatExpressionsCentral.instance.dizzyEyes;
        mouthReplacement = CatExpressionsCentral.instance.forcedMouth;
        blink = 0;
    }

    public override void Update(Cat _cat)
    {
        float rotV = -80f;
        _cat.eyeLRend.transform.localRotation *= Quaternion.Euler(0, 0, rotV * Time.deltaTime);
        _cat.eyeRRend.transform.localRotation *= Quaternion.Euler(0, 0, rotV * Time.deltaTime);
    }

    public override void Finish(Cat _cat)
    {
        _cat.eyeLRend.transform.localRotation = Quaternion.identity;
        _cat.eyeRRend.transform.localRotation = Quaternion.identity;
    }
}

/// <summary>
/// Eyes stay shut using the straight closed-eye sprites; the mouth is left at its normal sprite.
/// </summary>
class SatisfiedExpression : CatExpression
{
    public override void Setup(Cat _cat)
    {
        closed = true;
        closedEyesReplacement = CatExpressionsCentral.instance.straightClosedEyes;
    }
}

/// <summary>
/// The mouth alternates between the normal sprite (null) and the open mouth every 1.5 to 3 seconds.
/// On a restart Setup's call to Update only flips if the previous timer has run out, so the first
/// mouth can be the one left from last time.
/// </summary>
class ShyExpression : CatExpression
{
    float mouthTime;
    bool mouthMode = false;
    public override void Setup(Cat _cat)
    {
        closed = true;
        mouthMode = Random.value < 0.5f;
        Update(_cat);

        closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
    }

    public override void Update(Cat _cat)
    {
        mouthTime -= Time.deltaTime;
        if (mouthTime <= 0)
        {
            mouthMode = !mouthMode;
            mouthReplacement = mouthMode ? null : CatExpressionsCentral.instance.openMouth;
            mouthTime = Random.Range(1.5f, 3f);
        }
    }
}

/// <summary>
/// Blinks 1.5 times as often, with love eyes when open and the shy sprites while closed.
/// </summary>
class LoveExpression : CatExpression
{
    public override void Setup(Cat _cat)
    {
        blink = 1.5f;
        eyesReplacement = CatExpressionsCentral.instance.loveEyes;
        closedEyesReplacement = CatExpressionsCentral.instance.shyEyes;
    }
}
