using System;

// Vector3 with rounded numbers
[Serializable]
public class Vector3Int : Vector2Int {
    //z variable
    public int z;
}
