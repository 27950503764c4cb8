/*
 * Runs a three-reel 3D slot machine animation that shows the outcome of a gacha gift. Preload
 * builds the machine once, caches its child objects by hierarchy path, gives the reels' OnEndEvent
 * components to the garage UI, and creates a 2D coin effect under a canvas. Initial reads the
 * first gift change and works out which icon each reel lands on, either the owned vehicle's tier
 * or a coin slot set, and can also reshuffle the reel icons from a table for the gacha tier.
 * StartSpinning then uses timers to swap in the award icons and stop the reels one after another.
 * PlayFlash and HideAllObjectExceptTarget present the result, and ResetValue undoes them. Preload
 * must run before any other call, and Initial must run before StartSpinning.
 */
using UnityEngine;
using System;
using ELNONEX.Utils;
using static ELNONEX.HTTPRequests.ClaimGift;
using static ELNONEX.HTTPRequests.Gacha;
using System.Collections.Generic;
using ELNONEX.RB.Data;
using ELNONEX;

public class GachaSlotController : MonoBehaviour
{
    [SerializeField]
    private GameObject gachaSlotMachinePrefab;
    /// <summary>
    /// Instance created by Preload. A non-null value means the machine is already built, so Preload
    /// returns early.
    /// </summary>
    private GameObject m_gachaSlotMachine;

    private GameObject m_slotMachine;
    private GameObject m_slotCamera;
    private Camera _cam;

    private Animator camAnimator;
    private Animator reel1Animator , reel2Animator , reel3Animator;
    private Transform reel1Trans, reel2Trans, reel3Trans;
    private Transform reel1InnerTrans, reel2InnerTrans, reel3InnerTrans;
    private Animation lightAnim;

    [SerializeField]
    private Material[] vehicleIconMaterials;
    [SerializeField]
    private Material[] coinsIconMaterials;

    [SerializeField]
    private GarageUi m_garageUI;

    [SerializeField]
    private GameObject getCoin2DFXPrefab;
    private GameObject Reel1WhiteFrame, Reel1BlueFrame, Reel2WhiteFrame, Reel2BlueFrame, Reel3WhiteFrame, Reel3BlueFrame;

    /// <summary>
    /// Eight icon renderers per reel, filled from children named Slot_Icon_0 to Slot_Icon_7. The
    /// landing icons are index 7 on reel 1, index 0 on reel 2 and index 3 on reel 3.
    /// </summary>
    private MeshRenderer[] reel1Icons = new MeshRenderer[8];
    private MeshRenderer[] reel2Icons = new MeshRenderer[8];
    private MeshRenderer[] reel3Icons = new MeshRenderer[8];

    /// <summary>
    /// Award names per gacha tier, mapped to materials by coinsNameToMaterialIndex. The tier 1 and
    /// tier 2 tables hold eight names and the tier 3 table holds six, so on tier 3 Initial fills
    /// the last two icons with random repeats.
    /// </summary>
    private string[] tier1Award = new string[] { "car_1", "car_2", "coins_500", "coins_1k", "coins_2k", "coins_5k", "coins_10k", "coins_20k" };
    private string[] tier2Award = new string[] { "car_2", "car_3" , "car_4" , "coins_2k", "coins_5k", "coins_10k", "coins_20k", "coins_50k" };
    private string[] tier3Award = new string[] { "car_4", "car_5", "coins_20k", "coins_50k", "coins_100k", "coins_200k" };

    private GameObject reel1CardsInner, reel1cardsOuter, reel2CardsInner, reel2cardsOuter, reel3CardsInner, reel3cardsOuter;

    private GachaData m_gacha;
    /// <summary>
    /// Index of the landing material for each reel. For an owned vehicle it is a direct
    /// vehicleIconMaterials index (tier minus one). For coins it is the combined 0–16 index, where
    /// 12 and up means a vehicle.
    /// </summary>
    private int reel1Award , reel2Award , reel3Award;

    /// <summary>
    /// The three slot names chosen for a coin award, one per reel. Stays null for a vehicle award,
    /// and PlayFlash checks for that.
    /// </summary>
    private string[] coinsAwrad;

    private Animation m_reel1FlashAnim;
    private GameObject reel1Flash1, reel1Flash2;
    private Animation m_reel2FlashAnim;
    private GameObject reel2Flash1, reel2Flash2;
    private Animation m_reel3FlashAnim;
    private GameObject reel3Flash1, reel3Flash2;

    private GameObject shimmer;
    private GameObject mushroomFlash1, mushroomFlash2, mushroomFlash3;

    private GameObject getCoins2DFX;

    /// <summary>
    /// False until StartSpinning. While it is false, LateUpdate pins the inner reels to their rest
    /// rotations.
    /// </summary>
    private bool afterStart;
    /// <summary>
    /// Number inserted into the animator state name "slots_0N_start". Initial sets these back to 1,
    /// 2 and 3.
    /// </summary>
    int reel1SpnningAnimation = 1;
    int reel2SpnningAnimation = 2;
    int reel3SpnningAnimation = 3;

    /// <summary>
    /// Placeholder rotations. Preload replaces them with the rotations the prefab actually has.
    /// </summary>
    private Quaternion reel1Init = Quaternion.Euler(new Vector3(-40.0f, 0, 0));
    private Quaternion reel2Init = Quaternion.Euler(new Vector3(2.9682f, 0, 0));
    private Quaternion reel3Init = Quaternion.Euler(new Vector3(50.26518f, 0, 0));

    public GameObject gachaCamGO
    {
        get
        {
            return m_slotCamera;
        }
    }

    public Camera gachaCam
    {
        get
        {
            return _cam;
        }
    }

    /// <summary>
    /// Instantiates the prefab and looks up every object the other methods use by path. A missing
    /// path makes Find return null, and the following .gameObject or GetComponent access then
    /// throws. The machine is left inactive.
    /// </summary>
    public void Preload()
    {
        if(m_gachaSlotMachine != null)
        {
            return;
        }
        m_gachaSlotMachine = Instantiate(gachaSlotMachinePrefab);

        m_slotMachine = m_gachaSlotMachine.transform.Find("Slot_Machine_set").gameObject;
        m_slotCamera = m_gachaSlotMachine.transform.Find("CameraRoot").gameObject;
        _cam = m_slotCamera.transform.Find("slots Camera/camera").GetComponent<Camera>();

        camAnimator = m_slotCamera.transform.Find("slots Camera").GetComponent<Animator>();
        reel1Animator = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel1").GetComponent<Animator>();
        reel2Animator = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel2").GetComponent<Animator>();
        reel3Animator = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel3").GetComponent<Animator>();

        reel1Trans = reel1Animator.transform;
        reel2Trans = reel2Animator.transform;
        reel3Trans = reel3Animator.transform;

        reel1InnerTrans = reel1Trans.Find("gacha_slot_reel_cards");
        // Saves the rest rotation so that Initial and LateUpdate can restore the reel to it.
        reel1Init = reel1InnerTrans.localRotation;
        m_reel1FlashAnim = reel1InnerTrans.GetComponent<Animation>();
        reel1Flash1 = reel1InnerTrans.Find("Flash1").gameObject;
        reel1Flash2 = reel1InnerTrans.Find("Flash2").gameObject;

        reel2InnerTrans = reel2Trans.Find("gacha_slot_reel_cards");
        reel2Init = reel2InnerTrans.localRotation;
        m_reel2FlashAnim = reel2InnerTrans.GetComponent<Animation>();
        reel2Flash1 = reel2InnerTrans.Find("Flash1").gameObject;
        reel2Flash2 = reel2InnerTrans.Find("Flash2").gameObject;

        reel3InnerTrans = reel3Trans.Find("gacha_slot_reel_cards");
        reel3Init = reel3InnerTrans.localRotation;
        m_reel3FlashAnim = reel3InnerTrans.GetComponent<Animation>();
        reel3Flash1 = reel3InnerTrans.Find("Flash1").gameObject;
        reel3Flash2 = reel3InnerTrans.Find("Flash2").gameObject;

        lightAnim = m_slotMachine.transform.Find("Point light").GetComponent<Animation>();

        reel1CardsInner = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel1/gacha_slot_reel_spinner_inner_with_card").gameObject;
        reel1cardsOuter = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel1/gacha_slot_reel_spinner_outer").gameObject;
        reel2CardsInner = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel2/gacha_slot_reel_spinner_inner_with_card").gameObject;
        reel2cardsOuter = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel2/gacha_slot_reel_spinner_outer").gameObject;
        reel3CardsInner = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel3/gacha_slot_reel_spinner_inner_with_card").gameObject;
        reel3cardsOuter = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel3/gacha_slot_reel_spinner_outer").gameObject;

        // The count of eight must match the reel icon array sizes and the Slot_Icon child names.
        for (int a = 0; a < 8; a++)
        {
            reel1Icons[a] = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel1/gacha_slot_reel_cards/Slot_Icon_" + a.ToString()).GetComponent<MeshRenderer>();
            reel2Icons[a] = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel2/gacha_slot_reel_cards/Slot_Icon_" + a.ToString()).GetComponent<MeshRenderer>();
            reel3Icons[a] = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel3/gacha_slot_reel_cards/Slot_Icon_" + a.ToString()).GetComponent<MeshRenderer>();
        }

        // Stores each reel's OnEndEvent component on the garage UI.
        m_garageUI.m_gachaReel1Event = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel1").GetComponent<OnEndEvent>();
        m_garageUI.m_gachaReel2Event = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel2").GetComponent<OnEndEvent>();
        m_garageUI.m_gachaReel3Event = m_slotMachine.transform.Find("slot_reel_3D_03_mesh/reel3").GetComponent<OnEndEvent>();

        Reel1WhiteFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/white1").gameObject;
        Reel1BlueFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/blue1").gameObject;

        Reel2WhiteFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/white2").gameObject;
        Reel2BlueFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/blue2").gameObject;

        Reel3WhiteFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/white3").gameObject;
        Reel3BlueFrame = m_gachaSlotMachine.transform.Find("Coin get 3Dfx/SlotRim/blue3").gameObject;

        Create2DFX();

        // The machine stays hidden until ShowSlot(true) is called.
        m_gachaSlotMachine.SetActive(false);
    }

    private void Create2DFX()
    {
        // Finds the canvas by name. The scene needs an active object named CanvasFx, or the
        // parenting on the next lines throws.
        var canvasFXGo = GameObject.Find("CanvasFx");

        getCoins2DFX = Instantiate(getCoin2DFXPrefab);
        // Passing false keeps the prefab's local layout relative to the canvas instead of
        // preserving its world position.
        getCoins2DFX.transform.SetParent(canvasFXGo.transform, false);

        shimmer = getCoins2DFX.transform.Find("shimmer").gameObject;

        mushroomFlash1 = getCoins2DFX.transform.Find("mushroom/mushroom1").gameObject;
        mushroomFlash2 = getCoins2DFX.transform.Find("mushroom/mushroom2").gameObject;
        mushroomFlash3 = getCoins2DFX.transform.Find("mushroom/mushroom3").gameObject;
        getCoins2DFX.SetActive(false);
    }

    /// <summary>
    /// Sets up one gacha result. Visuals are reset first, reel rotations are restored, and
    /// reel1Award–reel3Award are filled from the first gift change. If resetReels is true, the
    /// eight icons on each reel get new materials as well.
    /// </summary>
    public void Initial(GachaData gacha, bool resetReels)
    {
        // Close2DFX hides this effect again.
        getCoins2DFX.SetActive(true);
        ResetValue();

        reel1InnerTrans.localRotation = reel1Init;
        reel2InnerTrans.localRotation = reel2Init;
        reel3InnerTrans.localRotation = reel3Init;

        reel1SpnningAnimation = 1;
        reel2SpnningAnimation = 2; 
        reel3SpnningAnimation = 3;
        m_gacha = gacha;

        reel1Award = 0;
        reel2Award = 0;
        reel3Award = 0;

        // Only the first entry of the change list is used.
        GiftChangeData change = m_gacha.gift.changes[0];

        bool ownVehicle = change.kind == "inventory_own";

        int tier = 0;
        int coin = 0;
        coinsAwrad = null;

        if (ownVehicle)
        {
            // Gets the vehicle tier from the garage data and turns it into a zero-based index with
            // a floor of 0. For example, tier 3 becomes 2, so all three reels land on
            // vehicleIconMaterials[2].
            tier = ELNONEX.Utils.Services.Get<MainGameDataManager>().m_GarageData.GetItemBySku(change.target).data.tier;
            int oTier = tier - 1;
            if (oTier < 0)
            {
                oTier = 0;
            }

            reel1Award = oTier;
            reel2Award = oTier;
            reel3Award = oTier;
        }
        else
        {
            // int.Parse throws if the change data is not numeric. GetSlotName turns an amount such
            // as 5000 into "coins_5k", and a random value from 0 to 9999 (the upper bound is
            // exclusive) selects one set of slot names.
            coin = int.Parse(change.data);
            coinsAwrad = Services.Get<SlotSettingService>().GetSlots(GetSlotName(coin)).GetRandomSlotsSet(UnityEngine.Random.Range(0, 10000));
        }

        string[] tierAward = null;

        // Tier 0 uses the same table as tier 1.
        if(m_gacha.tier ==1 || m_gacha.tier == 0)
        {
            tierAward = tier1Award;
        }
        else if (m_gacha.tier ==2)
        {
            tierAward = tier2Award;
        }
        else if(m_gacha.tier == 3)
        {
            tierAward = tier3Award;
        }

        if (resetReels)
        {

            // One list of table indices per reel, each holding 0 to n-1 before shuffling.
            List<int> materials1 = new List<int>();
            List<int> materials2 = new List<int>();
            List<int> materials3 = new List<int>();


            for (int a = 0; a < tierAward.Length; a++)
            {
                materials1.Add(a);
                materials2.Add(a);
                materials3.Add(a);
            }

            // Each pass takes the entry at a random position and moves it to the front, so a list
            // keeps the same values in a new order. With eight names this makes eight moves per
            // reel.
            for (int a = 0; a < materials1.Count; a++)
            {
                int index = UnityEngine.Random.Range(0, tierAward.Length);
                int temp = materials1[index];
                materials1.RemoveAt(index);
                materials1.Insert(0, temp);

                index = UnityEngine.Random.Range(0, tierAward.Length);
                temp = materials2[index];
                materials2.RemoveAt(index);
                materials2.Insert(0, temp);

                index = UnityEngine.Random.Range(0, tierAward.Length);
                temp = materials3[index];
                materials3.RemoveAt(index);
                materials3.Insert(0, temp);
            }

            // All three lists have the same length, so one length check extends all of them
            // together. For example, the six-name tier 3 table gives icons 6 and 7 random indices,
            // which may repeat.
            for (int a = 0; a < reel1Icons.Length; a++)
            {
                if (a > materials1.Count - 1)
                {
                    materials1.Add(UnityEngine.Random.Range(0, tierAward.Length));
                    materials2.Add(UnityEngine.Random.Range(0, tierAward.Length));
                    materials3.Add(UnityEngine.Random.Range(0, tierAward.Length));
                }
                reel1Icons[a].material = SetMaterials(materials1[a]);
                reel2Icons[a].material = SetMaterials(materials2[a]);
                reel3Icons[a].material = SetMaterials(materials3[a]);
            }
        }

        // A coin award slot named after a car that is not in this tier's table is swapped for the
        // table's first car. For example, "car_1" on tier 3 becomes "car_4". Other names are kept
        // unchanged.
        if (!ownVehicle)
        {
            string temp1 = coinsAwrad[0];
            string temp2 = coinsAwrad[1];
            string temp3 = coinsAwrad[2];

            if (!Contain(ref tierAward, coinsAwrad[0]))
            {
                if (coinsAwrad[0].Contains("car"))
                    temp1 = GetProperImage(ref tierAward);
            }
            if (!Contain(ref tierAward, coinsAwrad[1]))
            {
                if (coinsAwrad[1].Contains("car"))
                    temp2 = GetProperImage(ref tierAward);
            }

            if (!Contain(ref tierAward, coinsAwrad[2]))
            {
                if (coinsAwrad[2].Contains("car"))
                    temp3 = GetProperImage(ref tierAward);
            }

            // Converts each name to the combined index that SetAwardImage splits at 12.
            reel1Award = coinsNameToMaterialIndex(temp1);
            reel2Award = coinsNameToMaterialIndex(temp2);
            reel3Award = coinsNameToMaterialIndex(temp3);
        }
    }

    /// <summary>
    /// Linear search by exact string match. A null array counts as no match.
    /// </summary>
    private bool Contain(ref string[] array, string value)
    {
        if (array == null)
        {
            return false;
        }
        for (int a = 0; a < array.Length; a++)
        {
            if (array[a] == value)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first name containing "car". Every table shown contains one, so "car_1" is only
    /// the fallback.
    /// </summary>
    private string GetProperImage(ref string[] tmpAward)
    {
        for (int a = 0; a < tmpAward.Length; a++)
        {
            if (tmpAward[a].Contains("car"))
            {
                return tmpAward[a];
            }
        }
        return "car_1";
    }

    /// <summary>
    /// Looks up the name at this position in the current tier's table and turns it into a material.
    /// For example, "car_3" gives 14, which selects vehicleIconMaterials[2], while "coins_5k" gives
    /// 5, which selects coinsIconMaterials[5]. It depends on m_gacha, which Initial sets first.
    /// </summary>
    private Material SetMaterials( int order)
    {
        int matIndex = 0;
        if (m_gacha.tier == 1 || m_gacha.tier == 0)
        {
            matIndex = coinsNameToMaterialIndex(tier1Award[order]);
        }
        else if (m_gacha.tier == 2)
        {
            matIndex = coinsNameToMaterialIndex(tier2Award[order]);
        }
        else if (m_gacha.tier == 3)
        {
            matIndex = coinsNameToMaterialIndex(tier3Award[order]);
        }


        if (matIndex >= 12)
            return vehicleIconMaterials[matIndex - 12];

        return coinsIconMaterials[matIndex];
    }

    /// <summary>
    /// Only these exact amounts are matched. Any other amount falls back to "coins_200k".
    /// </summary>
    private string GetSlotName(int coin)
    {
        if (coin == 500)
        {
            return "coins_500";
        }
        else if (coin == 1000)
        {
            return "coins_1k";
        }
        else if (coin == 2000)
        {
            return "coins_2k";
        }
        else if (coin == 5000)
        {
            return "coins_5k";
        }
        else if (coin == 10000)
        {
            return "coins_10k";
        }
        else if (coin == 20000)
        {
            return "coins_20k";
        }
        else if (coin == 50000)
        {
            return "coins_50k";
        }
        else if (coin == 100000)
        {
            return "coins_100k";
        }
        else if (coin == 200000)
        {
            return "coins_200k";
        }

        return "coins_200k";
    }

    /// <summary>
    /// Coin names map to 0–11 and car_1 to car_5 map to 12–16. Unknown names also return 16. This
    /// needs at least 12 coin materials and 5 vehicle materials.
    /// </summary>
    private int coinsNameToMaterialIndex(string name)
    {

        if (name == "coins_250")
            return 0;

        if (name == "coins_500")
            return 1;

        if (name == "coins_1k")
            return 2;

        if (name == "coins_2k")
            return 3;

        if (name == "coins_2.5k")
            return 4;

        if (name == "coins_5k")
            return 5;
        
        if (name == "coins_10k")
            return 6;
        
        if (name == "coins_20k")
            return 7;

        if (name == "coins_25k")
            return 8;

        if (name == "coins_50k")
            return 9;
        
        if (name == "coins_100k")
            return 10;

        if (name == "coins_200k")
            return 11;

        if (name == "car_1")
            return 12;

        if (name == "car_2")
            return 13;

        if (name == "car_3")
            return 14;

        if (name == "car_4")
            return 15;

        if (name == "car_5")
            return 16;

        return 16;
    }

    /// <summary>
    /// Plays each reel's start state and ends the loops on a timed schedule. At 2 s the award icons
    /// are swapped in, and the reels are then told to stop at 4, 5 and 6 s, one second apart.
    /// Setting afterStart lets the animators rotate the inner reels without LateUpdate resetting
    /// them.
    /// </summary>
    public void StartSpinning()
    {
        ManagerComponent<SoundManager>.Instance.PlaySfx(65, false, true, 0f, 0.8f, 1f);
        afterStart = true;
        reel1Animator.Play("slots_0" + reel1SpnningAnimation.ToString() + "_start" , 0, 0f);
        reel2Animator.Play("slots_0" + reel2SpnningAnimation.ToString() + "_start", 0, 0f);
        reel3Animator.Play("slots_0" + reel3SpnningAnimation.ToString() + "_start" , 0, 0f);

        // SetAwardImage reads m_gacha and the award indices, so Initial must already have run.
        Services.Get<TimerManager>().Schedule(2f, delegate (Timer timer) {
            SetAwardImage();
        });

        Services.Get<TimerManager>().Schedule(4f, delegate (Timer timer) {
            reel1Animator.SetBool("endLoop", true);
        });

        Services.Get<TimerManager>().Schedule(5f, delegate (Timer timer) {
            reel2Animator.SetBool("endLoop", true);
        });

        Services.Get<TimerManager>().Schedule(6f, delegate (Timer timer) {
            reel3Animator.SetBool("endLoop", true);
            // Plays sound effect 65 again through the pitch variant once the last reel is told to
            // stop.
            ManagerComponent<SoundManager>.Instance.PlaySfxPitch(false, 65, 1f, 0f, true, 5f, 0f, 0.8f, false, true);
        });
    }
    public void ShowSlot(bool active)
    {
        m_gachaSlotMachine.SetActive(active);
    }

    /// <summary>
    /// Reports the root object's own active flag, not whether it is active in the hierarchy.
    /// </summary>
    public bool IsShowSlot()
    {
        return m_gachaSlotMachine.activeSelf;
    }
    public void StartSlotAnimation()
    {
        camAnimator.Play("Slot cam" , 0 , 0f);
        lightAnim.Play("light");
        reel1Animator.Play("start" , 0 , 0f);
        reel2Animator.Play("start", 0 , 0f);
        reel3Animator.Play("start" , 0 , 0f);
    }

    /// <summary>
    /// LateUpdate runs after animation is applied each frame, so until StartSpinning these
    /// assignments override any animated rotation of the inner reels. The null check covers frames
    /// before Preload.
    /// </summary>
    void LateUpdate()
    {
        if (!afterStart)
        {
            if (reel1InnerTrans == null)
            {
                return;
            }
            reel1InnerTrans.localRotation = reel1Init;
            reel2InnerTrans.localRotation = reel2Init;
            reel3InnerTrans.localRotation = reel3Init;
        }
    }

    /// <summary>
    /// Puts the award materials on the landing icons. In the vehicle branch the indices are already
    /// vehicle indices. In the coin branch an index of 12 or more is shifted down by 12 into the
    /// vehicle materials.
    /// </summary>
    private void SetAwardImage()
    {
        GiftChangeData change = m_gacha.gift.changes[0];

        bool ownVehicle = change.kind == "inventory_own";
        if (ownVehicle)
        {

            reel1Icons[7].material = vehicleIconMaterials[reel1Award];
            reel2Icons[0].material = vehicleIconMaterials[reel2Award];
            reel3Icons[3].material = vehicleIconMaterials[reel3Award];
        }
        else
        {
            if (reel1Award < 12)
            {
                reel1Icons[7].material = coinsIconMaterials[reel1Award];
            }
            else
            {
                reel1Icons[7].material = vehicleIconMaterials[reel1Award - 12];
            }

            if (reel2Award < 12)
            {
                reel2Icons[0].material = coinsIconMaterials[reel2Award];
            }
            else
            {
                reel2Icons[0].material = vehicleIconMaterials[reel2Award - 12];
            }

            if (reel3Award < 12)
            {
                reel3Icons[3].material = coinsIconMaterials[reel3Award];
            }
            else
            {
                reel3Icons[3].material = vehicleIconMaterials[reel3Award - 12];
            }
        }
    }
    /// <summary>
    /// Ends the loop of one reel early. Values other than 0, 1 or 2 do nothing.
    /// </summary>
    public void SkipSpinning(int spinEndIndex)
    {
        if (spinEndIndex == 0)
        {
            reel1Animator.SetBool("endLoop", true);
        }
        else if (spinEndIndex == 1)
        {
            reel2Animator.SetBool("endLoop", true);
        }
        else if (spinEndIndex == 2)
        {
            reel3Animator.SetBool("endLoop", true);
        }
    }

    /// <summary>
    /// Undoes the effects of HideAllObjectExceptTarget and PlayFlash. It re-enables the reel
    /// meshes, icons and animators at normal speed, clears the endLoop and slot parameters, and
    /// turns off the flash components, frames, shimmer and mushroom flashes. Because Initial calls
    /// it, Preload must have run already.
    /// </summary>
    public void ResetValue()
    {
        reel1CardsInner.SetActive(true);
        reel1cardsOuter.SetActive(true);
        reel2CardsInner.SetActive(true);
        reel2cardsOuter.SetActive(true);
        reel3CardsInner.SetActive(true);
        reel3cardsOuter.SetActive(true);

        for (int a = 0; a < reel1Icons.Length; a++)
        {
            reel1Icons[a].gameObject.SetActive(true);
            reel2Icons[a].gameObject.SetActive(true);
            reel3Icons[a].gameObject.SetActive(true);
        }

        reel1Animator.enabled = true;
        reel2Animator.enabled = true;
        reel3Animator.enabled = true;

        reel1Animator.speed = 1f;
        reel2Animator.speed = 1f;
        reel3Animator.speed = 1f;

        camAnimator.enabled = true;
        afterStart = false;
        reel1Animator.SetBool("endLoop", false);
        reel2Animator.SetBool("endLoop", false);
        reel3Animator.SetBool("endLoop", false);

        reel1Animator.SetInteger("slot", 0);
        reel2Animator.SetInteger("slot", 0);
        reel3Animator.SetInteger("slot", 0);

        SetFlashActive(false);
        Reel1WhiteFrame.SetActive(false);
        Reel2WhiteFrame.SetActive(false);
        Reel3WhiteFrame.SetActive(false);

        Reel1BlueFrame.SetActive(false);
        Reel2BlueFrame.SetActive(false);
        Reel3BlueFrame.SetActive(false);

        shimmer.SetActive(false);

        mushroomFlash1.SetActive(false);
        mushroomFlash2.SetActive(false);
        mushroomFlash3.SetActive(false);

    }

    /// <summary>
    /// Highlights the result. All blue frames turn on at once and the shimmer after one second.
    /// Each reel whose slot name contains "car" plays DimAll. Every other reel plays its flash clip
    /// and white frame, then shows its mushroom flash after one second. A vehicle award has null
    /// coinsAwrad, so all three reels flash.
    /// </summary>
    public void PlayFlash()
    {
        SetFlashActive(true);

        // Stops whatever is playing on this component before the next clip is chosen.
        m_reel1FlashAnim.Stop();

        Services.Get<TimerManager>().Schedule(1f, delegate (Timer timer)
        {
            shimmer.SetActive(true);
        }
        );

        Reel1BlueFrame.SetActive(true);
        Reel2BlueFrame.SetActive(true);
        Reel3BlueFrame.SetActive(true);

        if (coinsAwrad != null && coinsAwrad[0].Contains("car"))
        {
            m_reel1FlashAnim.Play("DimAll");
        }
        else
        {
            m_reel1FlashAnim.Play("Flash1");
            Reel1WhiteFrame.SetActive(true);
            Services.Get<TimerManager>().Schedule(1f, delegate (Timer timer)
            {
                mushroomFlash1.SetActive(true);
            });
        }
        m_reel2FlashAnim.Stop();

        if (coinsAwrad != null && coinsAwrad[1].Contains("car"))
        {
            m_reel2FlashAnim.Play("DimAll");
        }
        else
        {
            m_reel2FlashAnim.Play("Flash2");
            Reel2WhiteFrame.SetActive(true);
            Services.Get<TimerManager>().Schedule(1f, delegate (Timer timer)
            {
                mushroomFlash2.SetActive(true);
            });
        }

        m_reel3FlashAnim.Stop();
        if (coinsAwrad != null && coinsAwrad[2].Contains("car"))
        {
            m_reel3FlashAnim.Play("DimAll");
        }
        else
        {
            m_reel3FlashAnim.Play("Flash3");
            Reel3WhiteFrame.SetActive(true);
            Services.Get<TimerManager>().Schedule(1f, delegate (Timer timer)
            {
                mushroomFlash3.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Turns the three reel Animation components on or off together. ResetValue turns them off.
    /// </summary>
    private void SetFlashActive(bool active)
    {
        m_reel1FlashAnim.enabled = active;
        m_reel2FlashAnim.enabled = active;
        m_reel3FlashAnim.enabled = active;

    }

    //Hide all image except the target awarded.
    public void HideAllObjectExceptTarget()
    {
        // Hides the reel meshes and every icon except the three landing icons that SetAwardImage
        // changed. ResetValue shows them again.
        reel1CardsInner.SetActive(false);
        reel1cardsOuter.SetActive(false);
        reel2CardsInner.SetActive(false);
        reel2cardsOuter.SetActive(false);
        reel3CardsInner.SetActive(false);
        reel3cardsOuter.SetActive(false);

        for (int a = 0; a < reel1Icons.Length; a++)
        {
            reel1Icons[a].gameObject.SetActive(false);
            reel2Icons[a].gameObject.SetActive(false);
            reel3Icons[a].gameObject.SetActive(false);
        }

        reel1Icons[7].gameObject.SetActive(true);
        reel2Icons[0].gameObject.SetActive(true);
        reel3Icons[3].gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the coin effect made in Create2DFX and calls CloseFX on the bottom tab bar.
    /// </summary>
    public void Close2DFX()
    {
        getCoins2DFX.SetActive(false);

        ManagerComponent<MainUiManager>.Instance.m_BottomTabBar.CloseFX();
    }
}
