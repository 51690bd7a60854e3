using UnityEngine;
using UnityEngine.UI;

//A page of the gacha: one collection, with its name, some of its skins on maniquis and the prices of its two buttons.
public class GachaPage : MonoBehaviour
{
    public Text titleText;
    public Text buy1Text;
    public Text buy2Text;
    //Shown instead of the Buy1 price while the collection's first bell is free.
    public GameObject freeLabel;
    public Image[] currencyIcons;
    public Sprite coinSprite;
    public Sprite shellSprite;
    public Transform[] catAnchors;

    MetaCategory.Collection collection;
    Cat[] cats = new Cat[0];

    public void PrepareForCollection(MetaCategory.Collection _collection)
    {
        collection = _collection;
        titleText.text = Localization.GetText("skin_collections", (int)collection);
        RefreshCoinsButtons();

        Delete();
        Meta[] skins = GachaController.instance.metaCollectionList[(int)collection].allMetas;
        cats = new Cat[Mathf.Min(catAnchors.Length, skins.Length)];
        for (int i = 0; i < cats.Length; i++)
        {
            cats[i] = SailorPool.GetManiqui();
            cats[i].transform.SetParent(catAnchors[i]);
            cats[i].transform.localPosition = Vector3.zero;
            cats[i].transform.localScale = Vector3.one;
            cats[i].freezeAnims = true;
            cats[i].SetupSkin(SailorPool.GetSkin(skins[i] as SkinMeta));
            cats[i].SetupLayer("GUI");
            cats[i].SetupOrder(GachaController.instance.canvas.sortingOrder + 1);
        }
    }

    public void RefreshCoinsButtons()
    {
        int price = GachaController.r_prices[(int)collection].content;
        buy1Text.text = price.ToString();
        buy2Text.text = (price * 10).ToString();
        foreach (Image icon in currencyIcons)
        {
            icon.sprite = GachaController.r_priceShells[(int)collection].content ? shellSprite : coinSprite;
        }
        CheckFree();
    }

    public void CheckFree()
    {
        bool free = !GeneralStats.firstsCollectionGachaOpent.prefs[(int)collection].content;
        freeLabel.SetActive(free);
        buy1Text.gameObject.SetActive(!free);
    }

    //The page's maniquis go back to the pool (before the gacha is destroyed).
    public void Delete()
    {
        foreach (Cat cat in cats)
        {
            SailorPool.ReturnCat(cat);
        }
        cats = new Cat[0];
    }
}
