/*
 * Lays out one player's area in a width by height box: the character card with its back and role
 * at the left, a nickname strip on top, and hand and table CardHolders stacked to the right.
 * SetPlayerInfo copies a PlayerInfo into the character, role, name and both holders, then calls
 * Refresh. Refresh recomputes every size and position and finishes by relaying both holders. Life
 * moves the character card against its back using lifeOffset.
 */
using SymeRix;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PlayerTable : MonoBehaviour
{


    /// <summary>
    /// Indexed by the current life; each entry is a fraction of card height added to the
    /// character's y, and an entry of 1 lines the character up exactly with characterBack. The list
    /// needs an entry for every life value used.
    /// </summary>
    public List<float> lifeOffset;

    public float height;
    public float width;
    public float gap;
    float cardHeight;
    float cardWidth;

    public BoxCollider2D boxCollider2D;

    public Transform backgroundImage;

    public CardHolder handCardHolder;
    public CardHolder tableCardHolder;

    public SpriteRenderer characterBack;

    public Character character;

    public Transform roleTransform;
    public SpriteRenderer role;


    public RectTransform nicknameCanvasTransform;
    public TMP_Text nicknameText;

    private UserInfoPanelController userInfoPanelController = new UserInfoPanelController();
    private bool hideInfo;
    /// <summary>
    /// Shows or hides the nickname strip at once, but the card height changes only at the next
    /// Refresh.
    /// </summary>
    public bool HideInfo
    {
        set
        {
            this.hideInfo = value;
            this.nicknameCanvasTransform.gameObject.SetActive(!value);
        }
    }

    private int playerId = -1;
    public int PlayerId { get => playerId; }

    private string playerName;
    public string PlayerName { get => playerName; }

    private bool swap;
    /// <summary>
    /// Read only by Refresh, which then exchanges the positions of the hand and table holders.
    /// </summary>
    public bool Swap { set => swap = value; }

    private int life;
    /// <summary>
    /// Setting Life repositions the character at once through RefreshLife.
    /// </summary>
    public int Life
    {
        get => life;
        set
        {
            life = value;
            RefreshLife();
        }
    }

    private SymeRix.UserInfo userInfo;

    public float debug;

    private bool death;
    private bool connection;

    // Start is called before the first frame update
    void Start()
    {
        this.characterBack.sprite = StreamingAssetsManager.GetCharacterBackCard();

        Refresh();
    }

    private Color gizmosColor = Color.white;
    void OnDrawGizmos()
    {
        Gizmos.color = gizmosColor;
        Gizmos.DrawLine(transform.position, new Vector2(transform.position.x + width, transform.position.y));
        Gizmos.DrawLine(transform.position, new Vector2(transform.position.x, transform.position.y + height));
        Gizmos.DrawLine(new Vector2(transform.position.x + width, transform.position.y), new Vector2(transform.position.x + width, transform.position.y + height));
        Gizmos.DrawLine(new Vector2(transform.position.x, transform.position.y + height), new Vector2(transform.position.x + width, transform.position.y + height));
    }

    public void setGizmosColor(Color color)
    {
        gizmosColor = color;
    }

    public void SetPlayerInfo(PlayerInfo playerInfo)
    {
        // DEAD_AND_DISONNECTED counts both as dead and as disconnected.
        this.death = playerInfo.playerStatus == PlayerInfo.PlayerStatus.DEAD || playerInfo.playerStatus == PlayerInfo.PlayerStatus.DEAD_AND_DISONNECTED;
        this.connection = playerInfo.playerStatus != PlayerInfo.PlayerStatus.DISCONNECTED && playerInfo.playerStatus != PlayerInfo.PlayerStatus.DEAD_AND_DISONNECTED;

        playerId = playerInfo.id;
        playerName = playerInfo.userInfo.name;
        userInfo = playerInfo.userInfo;
        RefreshName();

        // Player ids go to the holders before their cards are rebuilt, because cards take the id
        // only when they are created.
        handCardHolder.SetPlayerId(PlayerId);
        tableCardHolder.SetPlayerId(PlayerId);

        if (playerInfo.gameRole != PlayerInfo.GameRoles.NONE)
        {
            role.gameObject.SetActive(true);
            role.sprite = StreamingAssetsManager.getRoleImage(playerInfo.gameRole);
        }
        else
        {
            role.gameObject.SetActive(false);
        }

        character.SetCard(playerInfo.character);
        // The field is set directly, which skips RefreshLife; the Refresh at the end repositions
        // the character.
        life = playerInfo.life;

        // An empty handCardsInfo means the hand's faces are unknown, so handCardsCount face-down
        // cards are shown instead.
        if (playerInfo.handCardsInfo.Count == 0)
        {
            handCardHolder.SetCards(playerInfo.handCardsCount);
        }
        else
        {
            handCardHolder.SetCards(playerInfo.handCardsInfo);
        }
        tableCardHolder.SetCards(playerInfo.tableCardsInfo);

        Refresh();
    }

    /// <summary>
    /// Status markers are appended as TextMeshPro rich text after the formatted user info, and a
    /// dead and disconnected player gets both markers.
    /// </summary>
    private void RefreshName()
    {
        if (userInfo != null)
        {
            nicknameText.text = userInfoPanelController.GenerateUserInfo(this.userInfo);
        }
        if (this.death)
        {
            nicknameText.text += " <B>DEAD</B>";
        }
        if (!this.connection)
        {
            nicknameText.text += " <B><color=red>DISCONNECTED</color></B>";
        }
    }

    private void RefreshLife()
    {
        if (life < 0)
        {
            Debug.LogError("Life is negative");
            return;
        }
        character.transform.localPosition = new Vector2(cardWidth / 2 + gap, cardHeight / 2 + gap + cardHeight * lifeOffset[life] - 0.1f * cardHeight);
    }

    public void Refresh()
    {
        // Two card rows and three gaps share the height. With height 4 and gap 0.2, cardHeight is
        // 1.7, minus 0.2 when the nickname is shown, which gives 1.5 and a cardWidth of 1.
        this.cardHeight = (height - gap * 3) / 2;
        if (!hideInfo)
        {
            cardHeight -= 0.05f * height;
        }
        this.cardWidth = cardHeight / 1.5f;

        nicknameCanvasTransform.localPosition = new Vector2(cardWidth + gap * 2, height);
        nicknameCanvasTransform.sizeDelta = new Vector2(width - cardWidth - gap * 2, 0.1f * height);

        roleTransform.localPosition = new Vector2(0, height);

        characterBack.transform.localPosition = new Vector2(cardWidth / 2 + gap, cardHeight / 2 + (gap + cardHeight - 0.1f * cardHeight));
        characterBack.transform.localScale = new Vector2(cardWidth, cardWidth);
        RefreshLife();
        // Card outlines are 1 by 1.5 at scale 1, so scaling by cardWidth on both axes gives a card
        // cardHeight tall.
        character.transform.localScale = new Vector2(cardWidth, cardWidth);

        this.tableCardHolder.height = this.handCardHolder.height = this.cardHeight;
        // The holders get the width left after the character column and three gaps.
        this.tableCardHolder.width = this.handCardHolder.width = (this.width - cardWidth - gap * 3);

        Vector2 handCardHolderPos = new Vector2(cardWidth + gap * 2, gap);
        Vector2 tableCardHolderPos = new Vector2(cardWidth + gap * 2, gap * 2 + cardHeight);

        handCardHolder.gameObject.transform.localPosition = this.swap ? tableCardHolderPos : handCardHolderPos;
        tableCardHolder.gameObject.transform.localPosition = this.swap ? handCardHolderPos : tableCardHolderPos;

        this.boxCollider2D.size = new Vector2(width, height);
        // Offsetting by half the size makes the collider start at the origin, like the drawn box.
        this.boxCollider2D.offset = this.boxCollider2D.size / 2;

        backgroundImage.localPosition = new Vector2(width, height) / 2;
        backgroundImage.localScale = new Vector2(width, height);


        // The holders relay last, after their new height and width are set.
        this.handCardHolder.RefreshCards();
        this.tableCardHolder.RefreshCards();
    }

    public void SetRole(PlayerInfo.GameRoles gameRole)
    {
        this.role.sprite = StreamingAssetsManager.getRoleImage(gameRole);
        this.role.gameObject.SetActive(true);
    }

    public Card GetCardById(int id)
    {
        // Hand cards are searched before table cards; the character card is not searched.
        var card = handCardHolder.GetCardById(id);

        if (card == null)
        {
            card = tableCardHolder.GetCardById(id);
        }
        return card;
    }

    public Character GetCharacter()
    {
        return this.character;
    }

    public void SetDeath(bool death)
    {
        this.death = death;
        RefreshName();
    }

    public void SetConnection(bool connection)
    {
        this.connection = connection;
        RefreshName();
    }

    public bool GetDeath()
    {
        return this.death;
    }
}
