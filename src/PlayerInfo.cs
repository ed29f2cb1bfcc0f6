/*
 * Wraps a networked player and exposes typed views over that player's Photon custom properties.
 * Every getter reads through Get, which falls back to a default when the player is null, the key
 * is absent, or the stored value has another type. Setters send one-key hashtables through Set.
 * The avatar image is rebuilt from raw bytes plus format and size keys, then cached, and sprite is
 * built from that image. Because this is a struct, the cached texture and sprite exist only in the
 * copy that computed them.
 */
using UnityEngine;
public struct PlayerInfo {
    GameNetworkManager _net;
    PhotonPlayer _photonPlayer;
    int _id;
    Texture2D _image;
    Sprite _sprite;
    public PlayerInfo(GameNetworkManager net, PhotonPlayer photonPlayer) {
        _id = photonPlayer.ID;
        _net = net;
        _photonPlayer = photonPlayer;
        _image = null;
        _sprite = null;
    }
    public PhotonPlayer photonPlayer { get { return _photonPlayer; } }
    public int id { get { return _id; } }
    public Sprite sprite { 
        get { 
            // The sprite is created lazily with a centred pivot once an image exists; until image
            // succeeds, each access retries building it.
            if (_sprite == null && image != null) { 
                _sprite = Sprite.Create(image, new Rect(0f,0f, image.width, image.height), new Vector2(0.5f,0.5f)); 
            } 
            return _sprite; 
        } 
    }
    public Texture2D image { 
        get { 
            if (_image == null) { 
                byte[] data = Get<byte[]>("image", null);
                TextureFormat format = (TextureFormat)Get("imageFormat", (int)TextureFormat.ARGB32);
                int sx = Get("imageSizeX", 0);
                int sy = Get("imageSizeY", 0);
                // Both dimensions must be positive and within SystemInfo.maxTextureSize, so
                // 4096x64 is rejected on a device limited to 2048; a rejected or missing image
                // returns null and is retried on the next access.
                if (data != null && sx > 0 && sy > 0 && sx <= SystemInfo.maxTextureSize && sy <= SystemInfo.maxTextureSize) {
                    Texture2D texture = null;
                    try {
                        texture = new Texture2D(sx, sy, format, false);
                        texture.LoadRawTextureData(data);
                        texture.Apply();
                        _image = texture;
                    } catch (System.Exception) {
                        if (texture != null) {
                            Object.Destroy(texture);
                        }
                    }
                }
            } 
            return _image; 
        } 
    }
    public string name { get { return _photonPlayer.name; } }
    public bool isLocal { get { return PhotonNetwork.player == _photonPlayer; } }
    public bool isReady { 
        get { return Get<bool>("isReady", false); }
        set { Set<bool>("isReady", value); }
    }
    public int level { get { return Get<int>("level", 1); } }
    public string weapon { 
        get { 
            string name = Get<string>("weapon", string.Empty);
            // An empty string means no weapon, so a null set is stored as empty and reads back as
            // null.
            return name == string.Empty ? null : name;
        }
        set { Set<string>("weapon", value ?? string.Empty); }
    }
    /// <summary>
    /// Counts as initialised only when the "actual" flag is set and a group has been assigned,
    /// since group defaults to -1.
    /// </summary>
    public bool isInit { get { return Get<bool>("actual", false) && group != -1; } }
    public bool isLoadedChunk { 
        get { return Get<bool>("isChunk", false); }
        set { Set<bool>("isChunk", value); }
    }
    public bool isLoadedAndWaitOther {
        get { return Get<bool>("isLoaded", false); }
        set { Set<bool>("isLoaded", value); }
    }
    public bool isPause {
        get { return Get<bool>("isPause", false); }
        set { Set<bool>("isPause", value); }
    }
    public int group { get { return Get<int>("group", -1); } }
    public float life01 { get { return Get<float>("life01", 0f); } }
    public float agility01 { get { return Get<float>("agility01", 0f); } }
    public float stamina01 { get { return Get<float>("stamina01", 0f); } }
    public string nickname { get { return Get("nickname", "Unknow"); } }
    public Color color {
        get {
            // The colour is stored as a Quaternion carrying r, g, b, a in x, y, z, w; the default
            // is opaque white.
            Quaternion c = Get("color", new Quaternion(1f,1f,1f,1f));
            return new Color(c.x, c.y, c.z, c.w);
        }
        set {
            Set("color", new Quaternion(value.r, value.g, value.b, value.a));
        }
    }
    public bool isLockControl {
        get { return Get<bool>("isLockControl", false); }
        set { Set<bool>("isLockControl", value); }
    }
    public bool isCreateRoom { get { return _photonPlayer.isMasterClient; } }
    public int GetAmmo(StorageProperty.WeaponDetail.Weapon weapon) {
        // Ammo is keyed per weapon as "weapon:" plus the enum name; -1 means no entry.
        return Get<int>("weapon:" + weapon.ToString(), -1);
    }
    public T Get<T>(string name, T def) {
        object val;
        // The type check makes a value stored under a different type return the default instead of
        // throwing.
        if (_photonPlayer != null && _photonPlayer.customProperties.TryGetValue(name, out val) && val is T) {
            return (T)val;
        } else {
            return def;
        }
    }
    public void Set<T>(string name, T val) {
        if (_photonPlayer != null) {
            // Only the changed key is sent, and Photon merges it into the player's existing
            // properties.
            ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable();
            ht.Add(name, val);
            _photonPlayer.SetCustomProperties(ht, null, false);
        }
    }
}
