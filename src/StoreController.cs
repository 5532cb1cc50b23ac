/*
 * Builds the store's utility list and plays purchase sounds. Awake clears the grid and
 * instantiates one utilsPrefab per UtilMapping from the scene settings. It configures each
 * StoreUtil from its mapping, asks the grid to lay the items out, then subscribes to
 * PurchaseController's upgrade events. Each event swaps in a clip, the consumable one for
 * utilities and the purchase one for powerups, and plays it on the required AudioSource.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class StoreController : MonoBehaviour
{
    public UIGrid utilsGrid;
    public GameObject utilsPrefab;
    public UIDraggableCamera uiCamera;

    public string chingAudioName_consumable = "ui_consumable";
    public string chingAudioName_purchase = "ui_purchase";
    AudioClip audioChing;


    void Awake()
    {
        // Destroy is deferred to the end of the frame, so the old children are still under the
        // grid while the new ones are added.
        foreach (Transform child in utilsGrid.transform)
        {
            Destroy(child.gameObject);
        }

        UtilMapping[] utils = GameCharSceneSetting.GetGameCharSceneSetting().getGameCharSceneInfo().utilMappings;
        for (int i = 0; i < utils.Length; ++i)
        {
            GameObject m = Instantiate(utilsPrefab) as GameObject;
            m.transform.parent = utilsGrid.transform;
            StoreUtil sUtil = m.GetComponent<StoreUtil>();
            // initFromMapping runs before the new item's Start, so StoreUtil.Start finds its map
            // already set and skips its built-in defaults.
            sUtil.initFromMapping(utils[i]);
            sUtil.transform.parent = utilsGrid.transform;
            // The transform is reset after parenting so the grid, not the prefab's saved values,
            // decides placement.
            sUtil.transform.localScale = new Vector3(1f, 1f, 1f);
            sUtil.transform.localRotation = Quaternion.identity;
            sUtil.transform.localPosition = Vector3.zero;
            sUtil.GetComponent<UIDragCamera>().draggableCamera = uiCamera;
        }

        utilsGrid.repositionNow = true;


        // These static subscriptions are removed in OnDestroy.
        PurchaseController.OnUtilUpgraded += HandlePurchaseControllerOnUtilUpgraded;
        PurchaseController.OnPowerupUpgraded += HandlePurchaseControllerOnPowerupUpgraded;

    }

    void OnDestroy()
    {
        PurchaseController.OnUtilUpgraded -= HandlePurchaseControllerOnUtilUpgraded;
        PurchaseController.OnPowerupUpgraded -= HandlePurchaseControllerOnPowerupUpgraded;
    }

    void HandlePurchaseControllerOnPowerupUpgraded(PowerupsController.PowerupType obj)
    {
        audioChing = AudioContainer.getAudioClip(chingAudioName_purchase);
        this.gameObject.audio.clip = audioChing;
        this.gameObject.audio.Play();
    }

    void HandlePurchaseControllerOnUtilUpgraded(StoreUtil.UtilityType obj)
    {
        audioChing = AudioContainer.getAudioClip(chingAudioName_consumable);
        this.gameObject.audio.clip = audioChing;
        this.gameObject.audio.Play();
    }

    void OnEnable()
    {
        // Volume is reread on each enable so a changed sound setting applies when the store
        // reopens.
        gameObject.audio.volume = PlayerData.settingsSoundVolume;
    }
}
