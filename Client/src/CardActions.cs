/*
 * Shows a card's action icons in one of three layouts (a single icon, two icons side by side, or a
 * pay layout), activating one group and hiding the other two. SetOrder gives every icon the same
 * sorting order, which Card sets just above the card body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardActions : MonoBehaviour
{
    public GameObject aloneAction;
    public GameObject TwoActions;
    public GameObject PayAction;

    public SpriteRenderer aloneActionSprite;
    public SpriteRenderer action1Sprite;
    public SpriteRenderer action2Sprite;

    public SpriteRenderer paySprite;
    public SpriteRenderer actionPayAloneSprite;
    public SpriteRenderer actionPay1Sprite;
    public SpriteRenderer actionPay2Sprite;

    public void SetOrder(int sortingOrder)
    {
       
        aloneActionSprite.sortingOrder = sortingOrder;
        action1Sprite.sortingOrder = sortingOrder;
        action2Sprite.sortingOrder = sortingOrder;

        paySprite.sortingOrder = sortingOrder;
        actionPayAloneSprite.sortingOrder = sortingOrder;
        actionPay1Sprite.sortingOrder = sortingOrder;
        actionPay2Sprite.sortingOrder = sortingOrder;
    }

    public void SetActions(List<string> actions)
    {
        // The list must hold at least one entry. When the first entry is "need", its image goes on
        // the pay sprite and the next one or two entries are the paid actions, so this branch
        // needs at least two entries.
        if(actions[0].Equals("need"))
        {
            aloneAction.SetActive(false);
            TwoActions.SetActive(false);
            PayAction.SetActive(true);
            paySprite.sprite = StreamingAssetsManager.GetActionImage(actions[0]);
            // Three or more entries show actions[1] and actions[2] as a pair; entries past index 2
            // are ignored.
            if (actions.Count > 2)
            {
                actionPayAloneSprite.gameObject.SetActive(false);
                actionPay1Sprite.gameObject.SetActive(true);
                actionPay2Sprite.gameObject.SetActive(true);
                actionPay1Sprite.sprite = StreamingAssetsManager.GetActionImage(actions[1]);
                actionPay2Sprite.sprite = StreamingAssetsManager.GetActionImage(actions[2]);
            }
            else
            {
                actionPayAloneSprite.gameObject.SetActive(true);
                actionPay1Sprite.gameObject.SetActive(false);
                actionPay2Sprite.gameObject.SetActive(false);
                actionPayAloneSprite.sprite = StreamingAssetsManager.GetActionImage(actions[1]);
            }      
        }       
        else if (actions.Count == 1)
        {
            aloneAction.SetActive(true);
            TwoActions.SetActive(false);
            PayAction.SetActive(false);
            aloneActionSprite.sprite = StreamingAssetsManager.GetActionImage(actions[0]);
        }
        else
        {
            // Two or more entries without a leading "need" show only the first two icons.
            aloneAction.SetActive(false);
            TwoActions.SetActive(true);
            PayAction.SetActive(false);
            action1Sprite.sprite = StreamingAssetsManager.GetActionImage(actions[0]);
            action2Sprite.sprite = StreamingAssetsManager.GetActionImage(actions[1]);
        }
    }
}
