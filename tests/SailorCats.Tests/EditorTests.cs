/*
 * Checks the crew editor with real drags. Each test opens it on a played save with extra cats and
 * a skin, drags from the cell grid (NestedScroller) or from the boat (CatScroller), and reads
 * which cat and skin each boat slot holds. In a drag the first two numbers are the move and the
 * last two the start, both in pixels. With the layout above, cell 1 is at (540 - 120, 960 - 96) =
 * (420, 864) and slot 1 at (501.6, 1248). Cell i shows idCats[i], and after the sideways swipe
 * skin i.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The crew editor as the host lays it out: boat slots at y 1.5 (x 1, -0.2, -1.4, -2.6), cells in rows of four at
// y -0.5 and -1.5 (x -1.875 + 1.25 i), the trash at (2, -3.5) on the UI plane. 192 pixels a unit, the screen centre at 0.
public class EditorTests
{
    static BoatSlot[] Slots { get { return GameControl.instance.boat.slots; } }

    // A played save (tutorial done) that also owns two cats and a skin, with the editor open; the first of them drawn
    // without ears if asked.
    static void OpenEditor(bool earless = false)
    {
        Game.Play("\"tutorialPhase\": 26");
        if (earless)
        {
            // Clearing both ear renderers on cat 1's Cats/ prefab leaves the cat seated below with
            // no ears.
            var prefab = ((GameObject)Resources.Load("Cats/" + GeneralStats.idCats[1].name)).GetComponent<Cat>();
            prefab.earLRend = prefab.earRRend = null;
        }
        GeneralStats.idCats[1].AddOne();
        GeneralStats.idCats[2].AddOne();
        GeneralStats.idSkins[0].AddOne();
        Game.Run("click UIController.ShowEditMenu", "wait 1");
    }

    [Fact]
    public void CatsAndASkinDraggedOntoTheBoatAreSwappedTrashedAndKeptAfterARestart()
    {
        OpenEditor();
        // Cells 1 and 2 are dragged 480 px up, ending about half a unit above the slot row,
        // nearest slots 1 and 2.
        Game.Run("drag NestedScroller 102 480 420 864", "drag NestedScroller -486 480 660 864");
        Assert.Equal(GeneralStats.idCats[1], Slots[1].cat.meta);
        Assert.Equal(GeneralStats.idCats[2], Slots[2].cat.meta);
        Game.Run("drag NestedScroller -600 0", "wait 1", "drag NestedScroller 402 480 180 864");
        Assert.Equal(GeneralStats.idSkins[0], Slots[1].cat.skin.meta);

        // Slot 1 (501.6) moved 230.4 px right lands on slot 0 (732), swapping cat 1 with cat 0.
        // Slot 2 (271.2, 1248) moved by (652.8, -960) reaches (924, 288), the trash at (2, -3.5).
        Game.Run("drag CatScroller 230.4 0 501.6 1248", "drag CatScroller 652.8 -960 271.2 1248");
        Assert.Equal(GeneralStats.idCats[1], Slots[0].cat.meta);
        Assert.Equal(GeneralStats.idSkins[0], Slots[0].cat.skin.meta);
        Assert.Equal(GeneralStats.idCats[0], Slots[1].cat.meta);
        Assert.Null(Slots[2].cat);

        Game.Run("click EditorController.Close", "wait 1");
        Assert.Equal(UIState.Main, UIController.uiState);
        Assert.True(EditorController.instance == null);
        Assert.Equal(1, GeneralStats.idCats[1].state.content);
        Assert.Equal(0, Debug.exceptions);

        // A restart from the same files must show the same crew and skin, so the editor's changes
        // were stored.
        Game.Boot(Game.SaveDir, Game.CloudFile);
        Assert.Equal(GeneralStats.idCats[1], Slots[0].cat.meta);
        Assert.Equal(GeneralStats.idSkins[0], Slots[0].cat.skin.meta);
        Assert.Equal(GeneralStats.idCats[0], Slots[1].cat.meta);
        Assert.Null(Slots[2].cat);
    }

    [Fact]
    public void ACatDrawnWithoutEarsIsSeatedAndDressed()
    {
        OpenEditor(true);
        // The drags, swipe and wait must together produce no output at all.
        Assert.Equal("", Game.Run("drag NestedScroller 102 480 420 864", "drag NestedScroller -600 0", "wait 1", "drag NestedScroller 402 480 180 864"));
        Assert.Equal(GeneralStats.idCats[1], Slots[1].cat.meta);
        Assert.Equal(GeneralStats.idSkins[0], Slots[1].cat.skin.meta);
        Assert.Equal(0, Debug.exceptions);
    }

    [Fact]
    public void ACellDraggedSidewaysTurnsThePageAndGivesItsPreviewBack()
    {
        OpenEditor();
        // Counts live, active objects showing cat 1; a preview left behind by the drag would raise
        // it.
        int Shown() => EngineLoop.Live().Count(g => g.activeInHierarchy && g.GetComponent<Cat>()?.meta == GeneralStats.idCats[1]);
        int cats = Shown();
        // This drag from cell 1 goes 600 px left and 60 up. It is mostly sideways, so it turns to
        // the skin page instead of lifting the cat.
        Game.Run("drag NestedScroller -600 60 420 864", "wait 1");
        Assert.Equal(ScrollerCellType.Skin, EditorController.instance.editPager.usedPageFillerEdit.scrollerCellType);
        Assert.Equal(cats, Shown());
    }

    [Fact]
    public void ACatWithNoneLeftAndASkinOverAnEmptySlotStayInTheirPages()
    {
        OpenEditor();
        var cell = EditorController.instance.editPager.usedPageFillerEdit.itemTransformList[0];
        // Cell 0 is dimmed (black at 0.8 alpha) and cat 0 sits in slot 0, so dragging that cell to
        // slot 1 seats nothing.
        Assert.Equal(new Color(0, 0, 0, 0.8f), cell.backgroundImage.color);
        Game.Run("drag NestedScroller 402 480 180 864");
        Assert.Null(Slots[1].cat);
        Assert.Equal(GeneralStats.idCats[0], Slots[0].cat.meta);

        // Skin 0 dropped over the empty slot 1 stays unused: the slot's skin pref stays -1 and one
        // copy is left.
        Game.Run("drag NestedScroller -600 0", "wait 1", "drag NestedScroller 402 480 180 864");
        Assert.Null(Slots[1].cat);
        Assert.Equal(-1, GameControl.instance.loadedZone.boats[0].slots[1].skinIdPref.content);
        Assert.Equal(1, GeneralStats.idSkins[0].left);
    }

    [Fact]
    public void ASeatedCatDroppedAwayFromSlotsAndTrashGoesBack()
    {
        OpenEditor();
        var other = new GameObject("other").transform;
        other.DOScale(2, 0.5f);
        // Slot 0 (732, 1248) moved by (-300, -700) ends at (432, 548), about (-0.56, -2.15) units.
        // That is near neither a slot nor the trash, so the cat goes back.
        Game.Run("drag CatScroller -300 -700 732 1248", "wait 1");
        Assert.Equal(GeneralStats.idCats[0], Slots[0].cat.meta);
        Assert.Equal(Slots[0].transform.position, Slots[0].cat.transform.position);
        Assert.Null(Slots[1].cat);
        Assert.False(EditorController.instance.hide);
        Assert.Equal(Vector3.one * 2, other.localScale); // the drag stops the trash's tweens only
    }

    [Fact]
    public void ASecondFingerWhileASeatedCatIsPressedLeavesTheCatInItsSlot()
    {
        OpenEditor();
        // The events are called by hand: a second pointer (id 1) is pressed between the first
        // pointer's press and its drag. That drag then moves nowhere and ends back on the slot.
        var scroller = (CatScroller)Host.Live(typeof(CatScroller));
        var first = new PointerEventData(EventSystem.current) { position = new Vector2(732, 1248) };
        scroller.OnInitializePotentialDrag(first);
        scroller.OnInitializePotentialDrag(new PointerEventData(EventSystem.current) { pointerId = 1, position = new Vector2(300, 500) });
        scroller.OnBeginDrag(first);
        scroller.OnDrag(first);
        scroller.OnEndDrag(first);
        scroller.OnPointerUp(first);
        Assert.Equal(GeneralStats.idCats[0], Slots[0].cat.meta);
        Assert.Equal(Slots[0].transform.position, Slots[0].cat.transform.position);
    }
}
