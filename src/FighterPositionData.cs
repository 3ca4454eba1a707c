using System;
using UnityEngine;

/// <summary>
/// Where the fighters of a battle stand (GameBattleMode.SpawnPositionInfo): each side has a spawn
/// point (where it enters from and retreats to) and a battle point for each of up to MaxFighter
/// slots, and MiddlePosition is the centre of the field. All points hang under SpawnPointRoot,
/// which moves one field ahead for each wave the team runs into (SpawnPointRootMoveNext); the
/// battle camera follows MiddlePosition. Points the scene does not give are made under the root.
/// </summary>
[Serializable]
public class FighterPositionData
{
    public const int MaxFighter = 6;

    public Transform SpawnPointRoot;

    public Transform MiddlePosition;

    public Transform[] PlayerSpawnPosition = new Transform[0];

    public Transform[] PlayerBattlePosition = new Transform[0];

    public Transform[] EnemySpawnPosition = new Transform[0];

    public Transform[] EnemyBattlePosition = new Transform[0];

    /// <summary>Where each group's formation is centred, relative to the root.</summary>
    public Vector3 PlayerSpawnCenter = new Vector3(-12f, 0f, 0f);
    public Vector3 PlayerBattleCenter = new Vector3(-3.5f, 0f, 0f);
    public Vector3 EnemySpawnCenter = new Vector3(12f, 0f, 0f);
    public Vector3 EnemyBattleCenter = new Vector3(3.5f, 0f, 0f);

    /// <summary>The gap between two columns (x) and two rows (y) of a formation.</summary>
    public Vector2 Spacing = new Vector2(1.6f, 1.4f);

    /// <summary>How far the root moves for the next field.</summary>
    public float NextFieldDistance = 20f;

    /// <summary>Lays out the player's spawn and battle points for inCount fighters.</summary>
    public void InitPlayerGroupPosition(int inCount)
    {
        PlayerSpawnPosition = Layout(PlayerSpawnPosition, "PlayerSpawn", PlayerSpawnCenter, -1f, inCount);
        PlayerBattlePosition = Layout(PlayerBattlePosition, "PlayerBattle", PlayerBattleCenter, -1f, inCount);
    }

    /// <summary>Lays out the enemies' spawn and battle points for inCount fighters.</summary>
    public void InitEnemyGroupPosition(int inCount)
    {
        EnemySpawnPosition = Layout(EnemySpawnPosition, "EnemySpawn", EnemySpawnCenter, 1f, inCount);
        EnemyBattlePosition = Layout(EnemyBattlePosition, "EnemyBattle", EnemyBattleCenter, 1f, inCount);
    }

    /// <summary>Moves every point one field ahead (to the right).</summary>
    public void SpawnPointRootMoveNext()
    {
        GetRoot().position += new Vector3(NextFieldDistance, 0f, 0f);
    }

    /// <summary>
    /// Formation of inCount fighters in columns of two rows, the first column nearest the
    /// centre of the field (inBack -1 for the player's side on the left, 1 for the enemies' on the
    /// right); a column holding one fighter puts it between the rows. Slots past inCount go on in
    /// the same pattern, so every slot (at least MaxFighter) has a point.
    /// </summary>
    private Transform[] Layout(Transform[] inPoints, string inName, Vector3 inCenter, float inBack, int inCount)
    {
        int count = Mathf.Max(1, inCount);
        Transform[] points = EnsurePoints(inPoints, inName, count);
        int columns = (count + 1) / 2;
        for (int i = 0; i < points.Length; i++)
        {
            int column = i / 2;
            int row = i % 2;
            bool single = (i == count - 1) && (count % 2 == 1);
            float x = inBack * (column - (columns - 1) * 0.5f) * Spacing.x;
            float y = single ? 0f : (row == 0 ? 0.5f : -0.5f) * Spacing.y;
            points[i].localPosition = inCenter + new Vector3(x, y, 0f);
        }
        return points;
    }

    /// <summary>At least MaxFighter points, and one for each of inCount fighters.</summary>
    private Transform[] EnsurePoints(Transform[] inPoints, string inName, int inCount)
    {
        Transform root = GetRoot();
        Transform[] points = inPoints ?? new Transform[0];
        int length = Math.Max(MaxFighter, inCount);
        if (points.Length < length)
        {
            Array.Resize(ref points, length);
        }
        for (int i = 0; i < points.Length; i++)
        {
            if (points[i] == null)
            {
                points[i] = new GameObject(string.Format("{0} ({1})", inName, i)).transform;
                points[i].SetParent(root, false);
            }
        }
        return points;
    }

    private Transform GetRoot()
    {
        if (SpawnPointRoot == null)
        {
            SpawnPointRoot = new GameObject("SpawnPointRoot").transform;
        }
        if (MiddlePosition == null)
        {
            MiddlePosition = new GameObject("MiddlePosition").transform;
            MiddlePosition.SetParent(SpawnPointRoot, false);
        }
        return SpawnPointRoot;
    }
}
