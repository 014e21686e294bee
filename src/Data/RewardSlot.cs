/*
 * Shows one reward in a slot by storing its type, item type and count, writing the count as text,
 * and picking a sprite from RhythmDB by type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardSlot : MonoBehaviour
{
    public RewardType rewardType;
    public RewardItemType rewardItemType;
    public Image rewardImage;
    public TextMeshProUGUI rewardCntTxt;

    public int rewardCnt;

    // InventoryItemSlot은 커스텀 클래스를 만들어서 관리하고(색상, 업그레이드 여부) RewardSlot은 최소한의 정보만
    public void SetUp(RewardType type, RewardItemType itemType, int rewardCnt)
    {
        this.rewardType = type;
        this.rewardItemType = itemType;
        this.rewardCnt = rewardCnt;

        // The count text is written before the image is chosen.
        rewardCntTxt.text = this.rewardCnt.ToString();

        SetRewardImage();
    }

    // 이미지 세팅
    public void SetRewardImage()
    {
        // The item type is cast to int and used as an index into the egg or flower sprite list, so
        // its order must match that list. Any other reward type leaves the image as it was.
        switch(rewardType)
        {
            case RewardType.Egg:
                rewardImage.sprite = RhythmDB.instance.eggSpriteList[(int)rewardItemType];
                break;

            case RewardType.Flower:
                rewardImage.sprite = RhythmDB.instance.flowerSpriteList[(int)rewardItemType];
                break;
        }
    }
}
