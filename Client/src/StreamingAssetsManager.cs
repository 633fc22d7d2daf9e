/*
 * Holds the sprites the client draws cards with, either the defaults assigned in the inspector or
 * a set read from a zip file in the graphics folder under the streaming assets path. The first
 * instance to run Awake becomes the static owner, turns the default sprite arrays into name-keyed
 * dictionaries, lists the available zip sets and loads the one stored in PlayerPrefs. Load and
 * LoadDefault swap the single static imageData that every static getter reads, so the getters work
 * only after Awake has chosen a set. Sprites read from a zip are sized by turning the inspector
 * unit settings into a pixels-per-unit value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class StreamingAssetsManager : MonoBehaviour
{
    //Settings
    public int pixelsPerUnit;
    /// <summary>
    /// Multiplier applied to every unit size when computing pixels per unit in LoadSpriteFromBytes.
    /// </summary>
    public int unitScale;
    public float cardUnitWidth;
    public float cardUnitHeight;
    public float cartTypeSize;
    public float cardImageSize;
    public float lifeSize;
    public float roleSize;
    public float actionSize;
    public float andSize;

    public Sprite cardImageErrorImageForSet;
    /// <summary>
    /// Static copy of cardImageErrorImageForSet, set in Awake and returned by the image lookups
    /// when a key is missing.
    /// </summary>
    public static Sprite cardImageErrorImage;

    public ImageData defaultImageData;

    /// <summary>
    /// The active sprite set: either defaultImageData itself or a new set built by Load.
    /// </summary>
    private static ImageData imageData;

    // Application.streamingAssetsPath, read by the static loaders.
    private string streamingAssetsPath;
    /// <summary>
    /// First instance whose Awake ran; the static loaders read its size settings and path through
    /// it.
    /// </summary>
    private static StreamingAssetsManager streamingAssetsManager;

    /// <summary>
    /// File names, without extension, of the zip files found in the graphics folder; filled by the
    /// owning instance in Awake.
    /// </summary>
    public static List<string> graphicsList = new List<string>();


    /// <summary>
    /// The Raw arrays are filled in the inspector and replaced by the dictionaries in Awake for the
    /// default set, while Load fills the dictionaries directly.
    /// </summary>
    [Serializable]
    public class ImageData
    {
        //-----------Loaded from bytes-----------
        public Sprite backCharacterCard;
        public Sprite backCard;
        public Sprite characterCard;
        public Sprite basicCard;
        public Sprite blueCard;
        public Sprite greenCard;
        public Sprite blackCard;
        public Sprite cloversType;
        public Sprite heartsType;
        public Sprite pikesType;
        public Sprite tilesType;
        public Sprite life;
        public Sprite sheriffRole;
        public Sprite viceRole;
        public Sprite outlawRole;
        public Sprite renegadeRole;

        //-----------Loaded image dictionaries-----------
        public Sprite[] characterImagesRaw;
        public Sprite[] cardImagesRaw;
        public Sprite[] actionImagesRaw;

        public Dictionary<string, Sprite> characterImages;
        public Dictionary<string, Sprite> cardImages;
        public Dictionary<string, Sprite> actionImages;

        //-----------Loaded from png files-----------
        public Sprite and;
    }

    /// <summary>
    /// Chooses which texture side sets pixels per unit; NONE uses the longer side.
    /// </summary>
    private enum SizeFilter
    {
        NONE,
        BY_HEIGHT,
        BY_WIDTH,
    }


    private void Awake()
    {
        // A later instance returns here and leaves the static state untouched.
        if(streamingAssetsManager != null)
        { //instance already exists
            return;
        }
        streamingAssetsManager = this;

        cardImageErrorImage = cardImageErrorImageForSet;
        streamingAssetsPath = Application.streamingAssetsPath;

        //To speed up, it will change img list array to dictionary
        //character img
        defaultImageData.characterImages = new Dictionary<string, Sprite>();
        // Dictionary.Add throws on a repeated key, so two sprites with the same name in one array
        // stop Awake here.
        foreach (Sprite sprite in defaultImageData.characterImagesRaw)
        {
            defaultImageData.characterImages.Add(sprite.name, sprite);
        }
        // The arrays are dropped once copied, so the dictionaries are the only lookup from here
        // on.
        defaultImageData.characterImagesRaw = null;

        //card img
        defaultImageData.cardImages = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in defaultImageData.cardImagesRaw)
        {
            defaultImageData.cardImages.Add(sprite.name, sprite);
        }
        defaultImageData.cardImagesRaw = null;

        //action img
        defaultImageData.actionImages = new Dictionary<string, Sprite>();
        foreach (Sprite sprite in defaultImageData.actionImagesRaw)
        {
            defaultImageData.actionImages.Add(sprite.name, sprite);
        }
        defaultImageData.actionImagesRaw = null;

        // PlayerPrefs.GetString returns an empty string when the key is absent, which the next
        // check treats as no choice.
        string graphicsName = PlayerPrefs.GetString("graphics");
        // Directory.GetFiles throws if the graphics folder does not exist under the streaming
        // assets path.
        string[] fileNames = Directory.GetFiles(Path.Combine(streamingAssetsPath, "graphics"), "*.zip");

        //List files
        foreach (string filename in fileNames)
        {
            graphicsList.Add(Path.GetFileNameWithoutExtension(filename));
        }


        //If not exists, select default
        if(graphicsName == null || graphicsName.Length == 0)
        {
            // With nothing stored, the set named bang becomes the choice and is saved, but only if
            // its zip was found.
            if (graphicsList.Contains("bang"))
            {
                graphicsName = "bang";
                PlayerPrefs.SetString("graphics", "bang");
            }
        }
        
        // A stored name whose zip is not listed falls back to the inspector defaults.
        if (graphicsName != null && graphicsList.Contains(graphicsName))
        {
            Load(graphicsName);
        }
        else
        {
            LoadDefault();
        }
    }

    public static void LoadDefault()
    {
        // Points at the inspector data rather than copying it, so both share the same
        // dictionaries.
        imageData = streamingAssetsManager.defaultImageData;
    }

    /// <summary>
    /// Load image from zip folder
    /// 
    /// It loads data to ram (not hdd)
    /// 
    /// Pictures are not member variable, to easily load and delete all picture after change in the future (optimalization)
    /// </summary>
    public static void Load(string graphicsName)
    {
        //Check file exists
        if (!File.Exists(Path.Combine(Application.streamingAssetsPath, "graphics", $"{graphicsName}.zip")))
        {
            // A missing zip falls back to the defaults instead of throwing.
            LoadDefault();
            return;
        }

        // A fresh set replaces the active one before any entry is read.
        imageData = new ImageData();
        imageData.characterImages = new Dictionary<string, Sprite>();
        imageData.cardImages = new Dictionary<string, Sprite>();
        imageData.actionImages = new Dictionary<string, Sprite>();

        // The archive is opened read-only and closed at the end of the block; the sprites hold
        // their own textures after that.
        using (ZipArchive archive = ZipFile.Open($"{Path.Combine(streamingAssetsManager.streamingAssetsPath, "graphics", graphicsName)}.zip", ZipArchiveMode.Read))
        {
            //card base
            imageData.backCharacterCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/character_back.png").Open()));
            imageData.backCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/back.png").Open()));
            imageData.characterCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/character.png").Open()));
            imageData.basicCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/basic.png").Open()));
            imageData.blueCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/blue.png").Open()));
            imageData.greenCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/green.png").Open()));
            imageData.blackCard = streamingAssetsManager.LoadCardSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_base/black.png").Open()));

            //card type
            imageData.cloversType = streamingAssetsManager.LoadCartTypeSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_type/clovers.png").Open()));
            imageData.heartsType = streamingAssetsManager.LoadCartTypeSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_type/hearts.png").Open()));
            imageData.pikesType = streamingAssetsManager.LoadCartTypeSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_type/pikes.png").Open()));
            imageData.tilesType = streamingAssetsManager.LoadCartTypeSprite(streamingAssetsManager.GetBytes(archive.GetEntry("card_type/tiles.png").Open()));

            //life
            imageData.life = streamingAssetsManager.LoadSpriteFromBytes(streamingAssetsManager.GetBytes(archive.GetEntry("life.png").Open()), streamingAssetsManager.lifeSize, streamingAssetsManager.lifeSize);

            //roles
            imageData.sheriffRole = streamingAssetsManager.LoadRoleSprite(streamingAssetsManager.GetBytes(archive.GetEntry("roles/sheriff.png").Open()));
            imageData.viceRole = streamingAssetsManager.LoadRoleSprite(streamingAssetsManager.GetBytes(archive.GetEntry("roles/vice.png").Open()));
            imageData.outlawRole = streamingAssetsManager.LoadRoleSprite(streamingAssetsManager.GetBytes(archive.GetEntry("roles/outlaw.png").Open()));
            imageData.renegadeRole = streamingAssetsManager.LoadRoleSprite(streamingAssetsManager.GetBytes(archive.GetEntry("roles/renegade.png").Open()));

            //actions
            imageData.and = streamingAssetsManager.LoadSpriteFromBytes(streamingAssetsManager.GetBytes(archive.GetEntry("card_action/and.png").Open()), streamingAssetsManager.andSize, streamingAssetsManager.andSize);


            // Every png under the three image folders is keyed by its file name without extension,
            // so card_image/x.png is stored under x; Dictionary.Add throws if two entries in one
            // folder, subfolders included, share a file name.
            foreach (ZipArchiveEntry entry in archive.Entries)
            {
                if(entry.FullName.EndsWith(".png"))
                {
                    if(entry.FullName.StartsWith("card_character/"))
                    {
                        imageData.characterImages.Add(Path.GetFileNameWithoutExtension(entry.FullName), streamingAssetsManager.LoadCardImageSprite(streamingAssetsManager.GetBytes(archive.GetEntry(entry.FullName).Open())));
                    }
                    else if(entry.FullName.StartsWith("card_image/"))
                    {
                        imageData.cardImages.Add(Path.GetFileNameWithoutExtension(entry.FullName), streamingAssetsManager.LoadCardImageSprite(streamingAssetsManager.GetBytes(archive.GetEntry(entry.FullName).Open())));
                    }
                    else if (entry.FullName.StartsWith("card_action/"))
                    {
                        imageData.actionImages.Add(Path.GetFileNameWithoutExtension(entry.FullName), streamingAssetsManager.LoadActionSprite(streamingAssetsManager.GetBytes(archive.GetEntry(entry.FullName).Open())));
                    }
                }
            }
        }
    }
    
    //-----------ImageData-----------
    public static Sprite GetBackCard()
    {
        return imageData.backCard;
    }

    public static Sprite GetCharacterCard()
    {
        return imageData.characterCard;
    }

    public static Sprite GetCharacterBackCard()
    {
        return imageData.backCharacterCard;
    }


    public static Sprite GetLife()
    {
        return imageData.life;
    }

    public static Sprite GetAnd()
    {
        return imageData.and;
    }


    /// <summary>
    /// Unknown keys return the error sprite instead of failing the lookup; the two lookups below do
    /// the same.
    /// </summary>
    public static Sprite GetCharacterImage(string key)
    {
        if(imageData.characterImages.TryGetValue(key, out Sprite sprite))
        {
            return sprite;
        }
        return cardImageErrorImage;
    }

    public static Sprite GetCardImage(string key)
    {
        if (imageData.cardImages.TryGetValue(key, out Sprite sprite))
        {
            return sprite;
        }
        return cardImageErrorImage;
    }

    public static Sprite GetActionImage(string key)
    {
        if (imageData.actionImages.TryGetValue(key, out Sprite sprite))
        {
            return sprite;
        }
        return cardImageErrorImage;
    }

    /// <summary>
    /// Card types not listed here return null.
    /// </summary>
    public static Sprite GetBaseTexture(SymeRix.Card.CardType cardType)
    {
        switch(cardType)
        {
            case SymeRix.Card.CardType.BASIC_CARD:
                return imageData.basicCard;
            case SymeRix.Card.CardType.BLUE_CARD:
                return imageData.blueCard;
            case SymeRix.Card.CardType.GREEN_CARD:
                return imageData.greenCard;
            case SymeRix.Card.CardType.CHARACTER_CARD:
                return imageData.characterCard;
            case SymeRix.Card.CardType.BLACK_CARD:
                return imageData.blackCard;
            default:
                return null;
        }
    }

    /// <summary>
    /// Symbols not listed here return null, as do unlisted roles in getRoleImage.
    /// </summary>
    public static Sprite getSymbolImage(SymeRix.Card.CardSymbol symbol)
    {
        switch(symbol)
        {
            case SymeRix.Card.CardSymbol.PIKES:
                return imageData.pikesType;
            case SymeRix.Card.CardSymbol.TILES:
                return imageData.tilesType;
            case SymeRix.Card.CardSymbol.HEARTS:
                return imageData.heartsType;
            case SymeRix.Card.CardSymbol.CLOVERS:
                return imageData.cloversType;
            default:
                return null;
        }
    }

    public static Sprite getRoleImage(SymeRix.PlayerInfo.GameRoles gameRole)
    {
        switch (gameRole)
        {
            case SymeRix.PlayerInfo.GameRoles.SHERIFF:
                return imageData.sheriffRole;
            // The deputy role reads the sprite loaded from roles/vice.png.
            case SymeRix.PlayerInfo.GameRoles.DEPUTY:
                return imageData.viceRole;
            case SymeRix.PlayerInfo.GameRoles.OUTLAW:
                return imageData.outlawRole;
            case SymeRix.PlayerInfo.GameRoles.RENEGADE:
                return imageData.renegadeRole;
            default:
                return null;
        }
    }

    //-----------private void-----------
    private Sprite LoadCardSprite(byte[] bytes)
    {
        // Card faces use separate width and height settings, so the longer side of the image
        // decides the scale.
        return LoadSpriteFromBytes(bytes, cardUnitWidth, cardUnitHeight);
    }

    private Sprite LoadCartTypeSprite(byte[] bytes)
    {
        return LoadSpriteFromBytes(bytes, cartTypeSize, cartTypeSize);
    }

    private Sprite LoadCardImageSprite(byte[] bytes)
    {
        return LoadSpriteFromBytes(bytes, cardImageSize, cardImageSize);
    }

    private Sprite LoadRoleSprite(byte[] bytes)
    {
        // Pivot (0, 1) anchors the sprite at its top-left corner.
        return LoadSpriteFromBytes(bytes, roleSize, roleSize, new Vector2(0, 1));
    }

    private Sprite LoadActionSprite(byte[] bytes)
    {
        // Action icons are scaled by height only, so wide icons keep the same height as narrow
        // ones.
        return LoadSpriteFromBytes(bytes, actionSize, actionSize, SizeFilter.BY_HEIGHT);
    }



    /// <summary>
    /// 
    /// First one to width should be set width, latter one height.
    /// If zero is being set, than should be set to one. Or not setted if aspect ratio is not changed.
    /// 
    /// If sizeFilter is set, it will use only this if/else not force to set width or height to one if it is zero.
    /// It will reset the if else and we can calculate size only by with or by height insted of biggeer one, which is by default
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="unitWidth"></param>
    /// <param name="unitHeight"></param>
    /// <param name="sizeFilter"></param>
    /// <returns></returns>
    private Sprite LoadSpriteFromBytes(byte[] bytes, float unitWidth, float unitHeight, SizeFilter sizeFilter)
    {
        return LoadSpriteFromBytes(bytes, unitWidth, unitHeight, sizeFilter, new Vector2(0.5f, 0.5f));
    }

    private Sprite LoadSpriteFromBytes(byte[] bytes, float unitWidth, float unitHeight)
    {
        return LoadSpriteFromBytes(bytes, unitWidth, unitHeight, SizeFilter.NONE);
    }

    private Sprite LoadSpriteFromBytes(byte[] bytes, float unitWidth, float unitHeight, Vector2 pivot)
    {
        return LoadSpriteFromBytes(bytes, unitWidth, unitHeight, SizeFilter.NONE, pivot);
    }

    private Sprite LoadSpriteFromBytes(byte[] bytes, float unitWidth, float unitHeight, SizeFilter sizeFilter, Vector2 pivot)
    {
        // LoadImage resizes the 1x1 placeholder texture to the decoded image size.
        Texture2D tex = new Texture2D(1, 1);
        tex.LoadImage(bytes);

        // Zero sizes become 1 so the divisions below never divide by a zero unit size.
        if (unitWidth == 0)
            unitWidth = 1;
        if (unitHeight == 0)
            unitHeight = 1;

        //Size to ppu
        float ppu;

        //Set ppu from bigger side (normal default mode)
        if (sizeFilter == SizeFilter.NONE)
        {
            // Example: a 400x600 image with unitHeight 3 and unitScale 100 gives ppu 600 / 300 =
            // 2, so the sprite spans 300 units in height.
            if (tex.height > tex.width)
                ppu = tex.height / (unitHeight * unitScale);
            else
                ppu = tex.width / (unitWidth * unitScale);
        }
        else if (sizeFilter == SizeFilter.BY_HEIGHT)
        {
            ppu = tex.height / (unitHeight * unitScale);
        }
        else
        { //So it could be only BY_WIDTH, because the size is only three
            ppu = tex.width / (unitWidth * unitScale);
        }

        // The sprite covers the whole texture.
        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), pivot, ppu);
    }


    private byte[] GetBytes(Stream stream)
    {
        // Both the entry stream and the buffer are disposed once the bytes are copied out.
        using (stream)
        using (var memoryStream = new MemoryStream())
        {
            stream.CopyTo(memoryStream);
            return memoryStream.ToArray();
        }
    }
}
