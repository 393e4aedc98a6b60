/*
 * Static helpers shared across gameplay: tag and layer names, layer indices and masks resolved on
 * first use, sprite flipping and facing tests, Physics2D ground probes, bullet hit resolution,
 * easing curves, gizmo drawing, and file paths for screenshots and game saves. Saves are written
 * and read with BinaryFormatter, and reading goes through a private binder that limits which types
 * a save may resolve. All layer getters share one lazily filled set of static fields, so callers
 * need no setup step before using them.
 */
using UnityEngine;
using System.IO;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class MagiUtils : MonoBehaviour
{
    public const string TagHero = "Player";
    public const string TagEnemy = "MagiEnemy";
    public const string TagMagnet = "MagiMagnet";
    public const string TagBarrier = "MagiBarrier";
    public const string TagGrenadeBullet = "MagiGrenadeBullet";
    public const string TagPainter = "MagiPainter";
    public const string TagWaypoint = "Waypoint";
    public const string TagWorldblock = "BlockWorldMap";

    public const string LayerPlayer = "Player";
    public const string LayerPlayerDemat = "PlayerDemat";
    public const string LayerPlayerHit = "PlayerHit";
    public const string LayerGround = "Ground";
    public const string LayerEnemies = "Enemies";
    public const string LayerWind = "Wind";
    public const string LayerDemat = "Demat";

    /// <summary>
    /// int.MinValue marks these fields as not yet resolved, and DetectLayers fills all twelve
    /// together.
    /// </summary>
    private static int GroundLayer = int.MinValue;
    private static int GroundLayerMask = int.MinValue;
    private static int PlayerHitLayer = int.MinValue;
    private static int PlayerHitLayerMask = int.MinValue;
    private static int EnemiesLayer = int.MinValue;
    private static int EnemiesLayerMask = int.MinValue;
    private static int WindLayer = int.MinValue;
    private static int WindLayerMask = int.MinValue;
    private static int PlayerLayer = int.MinValue;
    private static int PlayerLayerMask = int.MinValue;
    private static int DematLayer = int.MinValue;
    private static int DematLayerMask = int.MinValue;

    public static int GetGroundLayer() { DetectLayers(); return GroundLayer; }
    public static int GetGroundLayerMask() { DetectLayers(); return GroundLayerMask; }
    public static int GetPlayerHitLayer() { DetectLayers(); return PlayerHitLayer; }
    public static int GetPlayerHitLayerMask() { DetectLayers(); return PlayerHitLayerMask; }
    public static int GetEnemiesLayer() { DetectLayers(); return EnemiesLayer; }
    public static int GetEnemiesLayerMask() { DetectLayers(); return EnemiesLayerMask; }
    public static int GetWindLayer() { DetectLayers(); return WindLayer; }
    public static int GetWindLayerMask() { DetectLayers(); return WindLayerMask; }
    public static int GetPlayerLayer() { DetectLayers(); return PlayerLayer; }
    public static int GetPlayerLayerMask() { DetectLayers(); return PlayerLayerMask; }
    public static int GetDematLayer() { DetectLayers(); return DematLayer; }
    public static int GetDematLayerMask() { DetectLayers(); return DematLayerMask; }

    private static void DetectLayers()
    {
        // Only GroundLayer is tested as the sentinel, because every field is set in the same pass.
        // Each mask is one bit at the layer index; for example, layer 8 gives 1 << 8 = 256.
        if (GroundLayer == int.MinValue)
        {
            GroundLayer = LayerMask.NameToLayer(LayerGround);
            GroundLayerMask = 1 << GroundLayer;
            PlayerHitLayer = LayerMask.NameToLayer(LayerPlayerHit);
            PlayerHitLayerMask = 1 << PlayerHitLayer;
            EnemiesLayer = LayerMask.NameToLayer(LayerEnemies);
            EnemiesLayerMask = 1 << EnemiesLayer;
            WindLayer = LayerMask.NameToLayer(LayerWind);
            WindLayerMask = 1 << WindLayer;
            PlayerLayer = LayerMask.NameToLayer(LayerPlayer);
            PlayerLayerMask = 1 << PlayerLayer;
            DematLayer = LayerMask.NameToLayer(LayerDemat);
            DematLayerMask = 1 << DematLayer;
        }
    }

    public static void FlipHorizontal(GameObject a_go, bool a_includingRigidBodyVelocity = false)
    {
        Vector2 scale = a_go.transform.localScale;
        // Negating the x scale mirrors the object and its children horizontally.
        a_go.transform.localScale = new Vector2(-scale.x, scale.y);
        if (a_includingRigidBodyVelocity)
        {
            Rigidbody2D rigidbody = a_go.GetComponent<Rigidbody2D>();
            if (rigidbody != null)
            {
                rigidbody.velocity = new Vector2(-rigidbody.velocity.x, rigidbody.velocity.y);
            }
        }
    }

    public static bool IsFacingRight(Transform a_transform)
    {
        // m00 of the world matrix folds in every parent's scale and rotation, so a child with
        // scale x 1 under a parent with scale x -1 reads as facing left.
        return a_transform.localToWorldMatrix.m00 > 0;
    }

    public static bool IsToward(GameObject a_go, Vector3 a_worldPos)
    {
        // Mathf.Sign gives 1 for zero. Example: an object at x 0 with scale x 1 and a target at x
        // 5 compares 1 against 1, so the result is false; the same target with scale x -1 gives
        // true.
        return Mathf.Sign(a_worldPos.x - a_go.transform.position.x) != Mathf.Sign(a_go.transform.localScale.x);
    }

    public static bool DetectGround(Vector2 a_start, Vector2 a_end, int a_layers)
    {
        // True when the segment hits any collider on the given layer mask.
        return Physics2D.Linecast(a_start, a_end, a_layers).collider != null;
    }

    public static bool DetectGroundRect(Vector2 center, Vector2 size, int a_layers)
    {
        // Angle 0 keeps the box axis-aligned, and the depth range from -100 to 100 limits which
        // colliders count by their z.
        Collider2D overlap = Physics2D.OverlapBox(center, size, 0, a_layers, -100f, 100f);
        return overlap != null;
    }

    public static bool DetectGround(Transform a_start, Transform a_end, int a_layers, bool a_default)
    {
        // Falls back to a_default when either probe transform is missing.
        return
            (a_start == null || a_end == null) ?
            a_default :
            DetectGround(a_start.position, a_end.position, a_layers);
    }

    /// <summary>
    /// Checks run in a fixed order, and the first one that applies decides the returned flag;
    /// barriers, the hero and enemies are also damaged here as a side effect.
    /// </summary>
    public static bool HandleBulletCollision(GameObject a_thisCollider, Collider2D a_otherCollider, bool a_fromEnemy, GameObject a_firerer, float a_damage)
    {
        MagiBullet otherBullet = a_otherCollider.gameObject.GetComponent<MagiBullet>();
        bool otherIsBullet = (otherBullet != null);
        if(otherIsBullet)
        {
            bool otherFromEnemy = otherBullet.FromEnemy;
            // Two bullets only interact when they were fired by opposite sides; bullets from the
            // same side return false.
            if(otherFromEnemy != a_fromEnemy)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        // Damage zones, wind and teleport gates always return false.
        MagiDamageZone otherDamageZone = a_otherCollider.gameObject.GetComponent<MagiDamageZone>();
        if(otherDamageZone != null)
        {
            return false;
        }

        MagiWind otherWind = a_otherCollider.gameObject.GetComponent<MagiWind>();
        if (otherWind != null )
        {
            return false;
        }

        // Barriers are found on the collider or any parent; they take the full damage and return
        // true before the firerer check runs.
        MagiBareer otherBarrier = a_otherCollider.gameObject.GetComponent<MagiBareer>();
        if(otherBarrier == null)
        {
            otherBarrier = a_otherCollider.gameObject.GetComponentInParent<MagiBareer>();
        }
        if (otherBarrier != null)
        {
            otherBarrier.Damage(a_damage);
            return true;
        }

        MagiTeleportGate otherPortal = a_otherCollider.gameObject.GetComponent<MagiTeleportGate>();
        if(otherPortal != null)
        {
            return false;
        }

        // Ignore self
        MagiEnemy otherEnemy = a_otherCollider.gameObject.GetComponent<MagiEnemy>();
        if (otherEnemy == null)
        {
            otherEnemy = a_otherCollider.gameObject.GetComponentInParent<MagiEnemy>();
        }
        // The enemy is also searched for in parents, so a hit on any child collider of the firing
        // enemy is ignored.
        if (otherEnemy != null && otherEnemy.gameObject == a_firerer)
        {
            return false;
        }

        bool otherIsEnemy = (otherEnemy != null);
        MagiHero otherHero = null;
        bool otherIsHero = false;
        // The hero is looked up only on the collider itself, not its parents, and only when no
        // enemy was found.
        if(!otherIsEnemy)
        {
            otherHero = a_otherCollider.gameObject.GetComponent<MagiHero>();
            otherIsHero = (otherHero != null);
        }

        // Enemy bullets: the hero is damaged and the result is true, other enemies give false, and
        // anything else gives true. Hero bullets: enemies are damaged and give true, the hero
        // gives false, and anything else gives true.
        if(a_fromEnemy)
        {
            if (otherIsHero)
            {
                otherHero.InflicDamage(a_damage);
                return true;
            }

            if (!otherIsEnemy)
            {
                return true;
            }
        }
        else
        {
            if(otherIsEnemy)
            {
                Debug.Log(a_thisCollider.transform.localScale.x < 0);
                // The second argument is true when this object's x scale is negative.
                otherEnemy.Damage(a_damage, a_thisCollider.transform.localScale.x < 0);
            }

            if (!otherIsHero)
            {
                return true;
            }
        }

        return false;
    }

    public static float EaseIn(float a_min, float a_max, float a_lerpCoeff)
    {
        // Starts slow: t 0.5 gives 1 - cos(pi/4), about 0.293 of the way. Mathf.Lerp clamps the
        // eased factor to the range 0 to 1.
        return Mathf.Lerp(a_min, a_max, 1.0f - Mathf.Cos(a_lerpCoeff * Mathf.PI * 0.5f));
    }

    public static float EaseOut(float a_min, float a_max, float a_lerpCoeff)
    {
        // Starts fast: t 0.5 gives sin(pi/4), about 0.707 of the way.
        return Mathf.Lerp(a_min, a_max, Mathf.Sin(a_lerpCoeff * Mathf.PI * 0.5f));
    }

    public static void DrawBoxCollider2D(BoxCollider2D a_collider, Vector3 a_worldPos)
    {
        // The matrix comes from MagiExt_Matrix4x4.SetPosition, built from the collider transform's
        // localToWorldMatrix and a_worldPos, so the box can be previewed at a position the
        // collider is not at. Gizmos.matrix stays set afterwards.
        Gizmos.matrix = MagiExt_Matrix4x4.SetPosition(a_collider.transform.localToWorldMatrix, a_worldPos);
        Gizmos.DrawWireCube(a_collider.offset, a_collider.size);
    }

    public static void DrawArrow(Vector3 a_from, Vector3 a_length, float a_headLengthRatio = 0.25f, float a_headWidthRatio = 0.1f)
    {
        Gizmos.DrawLine(a_from, a_from + a_length);

        float arrowLength = a_length.magnitude;
        // Shorter arrows get only the shaft, which avoids normalizing a near-zero vector.
        if (arrowLength > 0.001f)
        {
            Vector3 arrowDir = a_length.normalized;
            Vector3 normalToArrowDir = Vector3.Cross(Vector3.left, arrowDir);
            // A direction along the x axis makes the cross product with left vanish, so forward is
            // used instead.
            if (normalToArrowDir.sqrMagnitude < 0.001f)
            {
                normalToArrowDir = Vector3.Cross(Vector3.forward, arrowDir);
            }

            // arrowNormal and arrowOtherDir are perpendicular to the shaft and to each other,
            // which gives four head fins. Example: length (0,2,0) with the default ratios gives a
            // normal of (1,0,0) and another direction of (0,0,1), with fins ending 0.5 back from
            // the tip and 0.2 out to each side.
            Vector3 arrowNormal = Vector3.Cross(normalToArrowDir, a_length).normalized;

            Vector3 arrowOtherDir = Vector3.Cross(arrowNormal, arrowDir);

            Vector3 arrowExtreme = a_from + a_length;
            Vector3 arrowReferencePoint = arrowExtreme - a_length * a_headLengthRatio;

            float arrowWidth = arrowLength * a_headWidthRatio;

            Gizmos.DrawLine(arrowExtreme, arrowReferencePoint + arrowNormal * arrowWidth);
            Gizmos.DrawLine(arrowExtreme, arrowReferencePoint - arrowNormal * arrowWidth);
            Gizmos.DrawLine(arrowExtreme, arrowReferencePoint + arrowOtherDir * arrowWidth);
            Gizmos.DrawLine(arrowExtreme, arrowReferencePoint - arrowOtherDir * arrowWidth);
        }
    }

    #region GetGameObject

    public static bool IsBarrier(GameObject a_go)
    {
        // A barrier needs both the barrier tag and the ground layer.
        return a_go.tag == TagBarrier && a_go.layer == GetGroundLayer();
    }

    public static bool IsHero(GameObject a_go)
    {
        // These three checks return false while no hero instance exists.
        MagiHero hero = MagiHero.Single;
        return hero != null && a_go == hero.gameObject;
    }

    public static bool IsHeroHitBox(GameObject a_go)
    {
        MagiHero hero = MagiHero.Single;
        return hero != null && a_go == hero.m_HitBox;
    }

    public static bool IsHeroFootCollider(Collider2D a_collider)
    {
        MagiHero hero = MagiHero.Single;
        return hero != null && a_collider == hero.m_FootCollider;
    }

    public static bool IsEnemy(GameObject a_go)
    {
        return a_go.tag == TagEnemy;
    }

    #endregion GetGameObject

    public static string GetAppDirectory()
    {
        string directory = Application.dataPath;
        // macOS goes up two folders from dataPath and Windows goes up one; other platforms keep
        // dataPath as it is. GetFullPath resolves the ".." parts into an absolute path.
        if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            directory = Path.GetFullPath(directory + "/../../");
        }
        else if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            directory = Path.GetFullPath(directory + "/../");
        }
        return directory;
    }

    public static string GetScreenshotsDirectory()
    {
        // Path.Combine adds a separator where GetAppDirectory has none (dataPath on other platforms).
        return Path.Combine(GetAppDirectory(), "Screenshot");
    }

    public static void TakeScreenshot()
    {
        string screenshotsDir = GetScreenshotsDirectory();
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(screenshotsDir);

        // The file name carries the local date and time down to the second.
        string path = screenshotsDir + "/" + "MagiBot" + System.DateTime.Now.ToString("_yyyy-MM-dd-hh-mm-ss") + ".png";
        ScreenCapture.CaptureScreenshot(path);
        Debug.Log("Screenshot saved to " + path);
    }

    public static string GetGameSavesDirectory()
    {
        string directory = Application.persistentDataPath;
        return directory;
    }

    public static string GetGameSavePath(string a_sceneName, string a_boardName)
    {
        // Example: scene Level1 and board Main give <persistentDataPath>/Level1_Main.mbs.
        return GetGameSavesDirectory() + "/" + a_sceneName + "_" + a_boardName + ".mbs";
    }

    public static string GetGameSavePath(UnityEngine.SceneManagement.Scene boardScene)
    {
        string sceneName = boardScene.name;
        // This uses the current board, not one looked up from the given scene; an empty scene
        // name, no current board or an empty board name all return an empty string.
        if (sceneName != string.Empty)
        {
            MagiBoard currentBoard = MagiBoard.GetCurrent();
            if (currentBoard != null)
            {
                string boardName = currentBoard.name;
                if (boardName != string.Empty)
                {
                    return GetGameSavePath(sceneName, boardName);
                }
            }
        }

        return string.Empty;
    }

    public static void DeleteGameSave(UnityEngine.SceneManagement.Scene boardScene)
    {
        string savePath = GetGameSavePath(boardScene);
        // An empty path from GetGameSavePath fails File.Exists, so nothing is deleted when no save
        // path can be built.
        if (File.Exists(savePath))
        {
            Debug.Log(string.Format("Deleted save {0}.", savePath));
            File.Delete(savePath);
        }
    }

    public static void DeleteAllGameSaves()
    {
        string directory = GetGameSavesDirectory();

        if (Directory.Exists(directory))
        {
            // Only .mbs files directly inside the saves folder are removed; subfolders are not
            // searched.
            var paths = Directory.GetFiles(directory, "*.mbs");
            foreach (var path in paths)
            {
                File.Delete(path);
            }
            Debug.Log(string.Format("Deleted all {0} saves.", paths.Length));
        }
    }

    public static void WriteObjectToFile(string a_path, System.Object a_obj)
    {
        using FileStream stream = File.Open(a_path, FileMode.Create);
        // FileMode.Create replaces any existing file, and the object graph must be serializable
        // for BinaryFormatter.
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, a_obj);
        stream.Close();
    }

    public static System.Object ReadObjectFromFile(string a_path)
    {
        using FileStream stream = File.Open(a_path, FileMode.Open);
        BinaryFormatter formatter = new BinaryFormatter();
        // Every type named in the stream passes through SaveGameBinder, and a rejected one makes
        // Deserialize throw SerializationException. A missing file throws at File.Open.
        formatter.Binder = new SaveGameBinder();
        System.Object obj = formatter.Deserialize(stream);
        stream.Close();

        return obj;
    }

    // Only lets save files resolve the game's own types and basic system types.
    private sealed class SaveGameBinder : SerializationBinder
    {
        public override Type BindToType(string a_assemblyName, string a_typeName)
        {
            // Type.GetType returns null for a name it cannot resolve, and that is treated like a
            // disallowed type.
            Type type = Type.GetType(a_typeName + ", " + a_assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in game save: " + a_typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type a_type)
        {
            // Arrays are judged by their element type, recursively, so int[][] passes.
            if (a_type.IsArray)
            {
                return IsAllowed(a_type.GetElementType());
            }
            if (typeof(Delegate).IsAssignableFrom(a_type) || a_type.FullName == "System.DelegateSerializationHolder")
            {
                return false;
            }
            // Core library types are limited to three namespaces, and any assembly other than the
            // core one and this class's own is refused, which also rules out Unity types such as
            // Vector3.
            if (a_type.Assembly == typeof(object).Assembly)
            {
                string ns = a_type.Namespace;
                if (ns != "System" && ns != "System.Collections" && ns != "System.Collections.Generic")
                {
                    return false;
                }
            }
            else if (a_type.Assembly != typeof(MagiUtils).Assembly)
            {
                return false;
            }
            // Example: Dictionary<string, int[]> passes because each generic argument passes,
            // while List<Action> fails on the delegate.
            if (a_type.IsGenericType)
            {
                foreach (Type argument in a_type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
