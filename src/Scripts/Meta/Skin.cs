/*
 * Attaches a skin's sprite parts and tail to a Cat and drives their shader values. Awake builds
 * one MaterialPropertyBlock per renderer. SetupCat reparents the arm and body transforms under the
 * cat's renderers and binds the tail follower to the cat's tail skeleton. Fold undoes that and
 * parks the object off to one side. SetupOrder and SetupLayer set sorting, while TintColor,
 * SunkLevel and GreyScale write into the cached blocks and push them through SetPropertyBlocks.
 * Those shader methods use the blocks without null checks, so Awake must have run first.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;

//Cat managers also contain the skin logic, managed from this component.
public class Skin : MonoBehaviour
{
    [Header("Cat Modifications")]
    public bool hideTail;
    public bool hideEars;
    public bool hideHands;
    public bool hideMouth;

    [Header("Skin data")]
    public Transform armL, armR, body, bodyExtra;
    public SpriteRenderer armLRend, armRRend, bodyRend;
    /// <summary>
    /// Cached blocks hold every shader value set so far, so each setter changes only its own
    /// property and keeps the others when the block is reapplied.
    /// </summary>
    MaterialPropertyBlock armLRendBlock, armRRendBlock, bodyRendBlock, tailRendBlock;
    public Renderer tailRend;
    public BoneFollower tailFollow;
    public SpriteRenderer bodyExtraRend;
    MaterialPropertyBlock bodyExtraRendBlock;
    public SkeletonAnimation tailAnim;
    /// <summary>
    /// Each entry gets its own block in Awake; this array and its elements must be non-null, since
    /// Awake reads them without checks.
    /// </summary>
    public SpriteRenderer[] extraRends;
    MaterialPropertyBlock[] extraRendsBlocks;
    /// <summary>
    /// Parallel to extraRends: entry i is the sorting offset SetupOrder adds for extraRends[i], so
    /// it needs at least as many entries.
    /// </summary>
    public int[] extraRendPositions;
    public TailReplacerFX tailReplacer;

    public Cat extraCat;

    private Cat currentCat;
    private int currentPos;
    [HideInInspector]
    public SkinMeta meta;

    public float tailU, tailV;
    public Color tailColor;

    /// <summary>
    /// Starts as white, so TintColor(Color.white) on a fresh skin writes nothing.
    /// </summary>
    private Color lastColor = Color.white;

    bool inited = false;

    //Mostly transform inits.
    public void Awake()
    {
        // Awake is public and guarded here, so a second call, by hand or by Unity, does not
        // recreate the blocks and lose values already set.
        if (!inited)
        {
            inited = true;
            bodyRendBlock = new MaterialPropertyBlock();
            // Reading the renderer's current overrides first keeps them when the block is written
            // back later.
            if (bodyRend != null) bodyRend.GetPropertyBlock(bodyRendBlock);
            armRRendBlock = new MaterialPropertyBlock();
            if (armRRend != null) armRRend.GetPropertyBlock(armRRendBlock);
            armLRendBlock = new MaterialPropertyBlock();
            if (armLRend != null) armLRend.GetPropertyBlock(armLRendBlock);
            bodyExtraRendBlock = new MaterialPropertyBlock();
            if (bodyExtraRend != null) bodyExtraRend.GetPropertyBlock(bodyExtraRendBlock);
            extraRendsBlocks = new MaterialPropertyBlock[extraRends.Length];
            for (int i = 0; i < extraRends.Length; i++)
            {
                extraRendsBlocks[i] = new MaterialPropertyBlock();
                extraRends[i].GetPropertyBlock(extraRendsBlocks[i]);
            }
            tailRendBlock = new MaterialPropertyBlock();
            if (tailRend != null)
            {
                tailRend.GetPropertyBlock(tailRendBlock);
                // Tail UV and color overrides are written only when a tailReplacer is assigned.
                if (tailReplacer != null)
                {
                    tailRendBlock.SetFloat("_UVX", tailU);
                    tailRendBlock.SetFloat("_UVY", tailV);
                    tailRendBlock.SetColor("_Color", tailColor);
                }
                // Applied at once so the tail shows these values before any other setter runs.
                tailRend.SetPropertyBlock(tailRendBlock);
            }
        }
    }

    //Called by Catmanager, parents this to cat sprite holders and to cat skeleton bones (tail and mane).
    public void SetupCat(Cat _cat)
    {
        // Kept so Fold and Delete can reach the same cat later.
        currentCat = _cat;
        if (armL != null)
        {
            // Local transform is reset so the part sits exactly on the cat's arm renderer,
            // whatever offsets it had before.
            armL.SetParent(currentCat.armLRend.transform);
            armL.transform.localPosition = Vector3.zero;
            armL.transform.localRotation = Quaternion.identity;
            armL.transform.localScale = Vector3.one;
        }
        if (armR != null)
        {
            armR.SetParent(currentCat.armRRend.transform);
            armR.transform.localPosition = Vector3.zero;
            armR.transform.localRotation = Quaternion.identity;
            armR.transform.localScale = Vector3.one;
        }
        if (body != null)
        {
            body.SetParent(currentCat.bodyRend.transform);
            body.transform.localPosition = Vector3.zero;
            body.transform.localRotation = Quaternion.identity;
            body.transform.localScale = Vector3.one;
        }
        // The tail follower tracks the bone named "bone3" of the cat's tail skeleton; Initialize
        // runs after the skeleton and bone are set.
        if (tailFollow != null && _cat.tailSkeleton != null)
        {
            tailFollow.skeletonRenderer = _cat.tailSkeleton;
            tailFollow.SetBone("bone3");
            tailFollow.enabled = true;
            tailFollow.Initialize();
        }
        if (bodyExtra != null)
        {
            bodyExtra.SetParent(currentCat.bodyRend.transform);
            bodyExtra.transform.localPosition = Vector3.zero;
            bodyExtra.transform.localRotation = Quaternion.identity;
            bodyExtra.transform.localScale = Vector3.one;
        }
        // Passes this skin so the cat can adjust its own parts; Fold passes null to undo this.
        currentCat.SetupCatPartsVisibility(this);
        // The tail animation is paused while the cat has its animations frozen.
        if (tailAnim != null) tailAnim.enabled = !_cat.freezeAnims;
    }
    //Folds the skin to dust, used before re equiping the cat.
    public void Fold()
    {
        if (armL != null)
        {
            // Parts go back under this object with reset position and scale; rotation is left as
            // it was.
            armL.SetParent(transform);
            armL.localPosition = Vector3.zero;
            armL.localScale = Vector3.one;
        }
        if (armR != null)
        {
            armR.SetParent(transform);
            armR.localPosition = Vector3.zero;
            armR.localScale = Vector3.one;
        }
        if (body != null)
        {
            body.SetParent(transform);
            body.localPosition = Vector3.zero;
            body.localScale = Vector3.one;
        }
        if (bodyExtra != null)
        {
            bodyExtra.SetParent(transform);
            bodyExtra.localPosition = Vector3.zero;
            bodyExtra.localScale = Vector3.one;
        }
        if (tailFollow != null)
        {
            tailFollow.enabled = false;
        }
        // currentCat stays set after folding, so a later Delete still reaches it.
        if (currentCat != null) currentCat.SetupCatPartsVisibility(null);
        // Parked at world (20, 20, 20) and unparented.
        transform.position = Vector3.one * 20f;
        transform.localScale = Vector3.one;
        transform.SetParent(null);
    }

    //Setup depth sorting order for the skin.
    public void SetupOrder(int _base, BoatSlot _slot = null)
    {
        currentPos = _base;
        if (armL != null)
        {
            // Offsets from _base: tail +2, body +9, arms +16 (+21 on a main slot), extra cat +15,
            // bodyExtra +17. With base 100 on a main slot: tail 102, body 109, arms 121, bodyExtra
            // 117.
            armLRend.sortingOrder = _base + 16;
            if (_slot != null)
            {
                if (_slot.main) armLRend.sortingOrder += 5;
            }
        }
        if (armR != null)
        {
            armRRend.sortingOrder = _base + 16;
            if (_slot != null)
            {
                if (_slot.main) armRRend.sortingOrder += 5;
            }
        }
        if (body != null && bodyRend != null) bodyRend.sortingOrder = _base + 9;
        if (tailRend != null) tailRend.sortingOrder = _base + 2;
        // Guarded on the bodyExtra transform, so bodyExtraRend must be set whenever bodyExtra is.
        if (bodyExtra != null) bodyExtraRend.sortingOrder = _base + 16 + 1;
        if (extraRends != null && extraRends.Length > 0)
        {
            for (int i = 0; i < extraRends.Length; i++)
                extraRends[i].sortingOrder = _base + extraRendPositions[i];
        }
        if (extraCat != null)
            extraCat.SetupOrder(_base + 15, null);
    }

    //Setup Layer for renderers, for scrollers.
    public void SetupLayer(string _layer)
    {
        // Moves the same renderers SetupOrder sorts onto one sorting layer.
        if (body != null && bodyRend != null) bodyRend.sortingLayerName = _layer;
        if (bodyExtra != null) bodyExtraRend.sortingLayerName = _layer;
        if (armL != null) armLRend.sortingLayerName = _layer;
        if (armR != null) armRRend.sortingLayerName = _layer;
        if (tailRend != null) tailRend.sortingLayerName = _layer;
        if (extraRends != null && extraRends.Length > 0)
        {
            for (int i = 0; i < extraRends.Length; i++)
                extraRends[i].sortingLayerName = _layer;
        }
    }

    //Used for the tint mask replace.
    public void TintColor(Color _color)
    {
        // Unchanged colors return early with no reapply; SunkLevel and GreyScale have no such
        // check.
        if (_color != lastColor)
        {
            // Blocks are written even when their renderer is null; SetPropertyBlocks skips those
            // renderers when applying.
            bodyRendBlock.SetColor("_Color2", _color);
            armLRendBlock.SetColor("_Color2", _color);
            armRRendBlock.SetColor("_Color2", _color);
            tailRendBlock.SetColor("_Color2", _color);
            bodyExtraRendBlock.SetColor("_Color2", _color);
            for (int i = 0; i < extraRendsBlocks.Length; i++)
                extraRendsBlocks[i].SetColor("_Color2", _color);
            SetPropertyBlocks();
            lastColor = _color;
        }
    }

    //Used for the "Sunken" material property. values from 0 (normal) to 1 (completely sunken).
    public void SunkLevel(float _level)
    {
        // Same level goes to every part so the whole skin sinks evenly.
        bodyRendBlock.SetFloat("_Sunken", _level);
        armLRendBlock.SetFloat("_Sunken", _level);
        armRRendBlock.SetFloat("_Sunken", _level);
        tailRendBlock.SetFloat("_Sunken", _level);
        bodyExtraRendBlock.SetFloat("_Sunken", _level);
        for (int i = 0; i < extraRendsBlocks.Length; i++)
            extraRendsBlocks[i].SetFloat("_Sunken", _level);
        SetPropertyBlocks();
    }

    //For that material that greyscales the cats when slots aren't occupied.
    public void GreyScale(bool _greyScale)
    {
        // The bool becomes 1 or 0 for the shader float.
        bodyRendBlock.SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        armLRendBlock.SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        armRRendBlock.SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        tailRendBlock.SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        bodyExtraRendBlock.SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        for (int i = 0; i < extraRendsBlocks.Length; i++) extraRendsBlocks[i].SetFloat("_Greyscale", _greyScale ? 1f : 0f);
        SetPropertyBlocks();
    }

    //Applies the property blocks to their renderers.
    void SetPropertyBlocks()
    {
        if (bodyRend != null) bodyRend.SetPropertyBlock(bodyRendBlock);
        if (armLRend != null) armLRend.SetPropertyBlock(armLRendBlock);
        if (armRRend != null) armRRend.SetPropertyBlock(armRRendBlock);
        if (bodyExtraRend != null) bodyExtraRend.SetPropertyBlock(bodyExtraRendBlock);
        // Loops over the blocks, which Awake sized to match extraRends.
        for (int i = 0; i < extraRendsBlocks.Length; i++)
            extraRends[i].SetPropertyBlock(extraRendsBlocks[i]);
        if (tailRend != null) tailRend.SetPropertyBlock(tailRendBlock);
    }

    public void Delete()
    {
        // Hands the cat's skin to SailorPool, clears the cat's reference, then folds; needs
        // SetupCat to have run, as currentCat is used unchecked.
        SailorPool.ReturnSkin(currentCat.skin);
        currentCat.skin = null;
        Fold();
    }

    public void SetupInteractionWithMask(bool _interaction)
    {
        if (bodyRend != null) bodyRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        if (bodyExtra != null) bodyExtraRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        if (armL != null) armLRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        if (armR != null) armRRend.maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        if (tailRend != null)
        {
            // A sprite tail switches mask mode directly. Any other tail renderer swaps, through
            // tailReplacer, between the masked and unmasked tail materials from
            // CatExpressionsCentral.
            if (tailRend is SpriteRenderer)
            {
                (tailRend as SpriteRenderer).maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
            }
            else if(tailReplacer != null)
            {
                tailReplacer.material = _interaction ? CatExpressionsCentral.instance.tailMaterialMasked : CatExpressionsCentral.instance.tailMaterial;
                // Reapplies the cached block after the material swap.
                tailRend.SetPropertyBlock(tailRendBlock);
            }
        }
        if (extraRends != null && extraRends.Length > 0)
        {
            for (int i = 0; i < extraRends.Length; i++)
                extraRends[i].maskInteraction = _interaction ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
        }
    }
}
