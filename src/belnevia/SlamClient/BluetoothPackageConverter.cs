using System;
using System.Buffers.Binary;
using UnityEngine;

namespace belnevia.SlamClient {
  /// <summary>
  /// Wire format of the SLAM peripheral's packets, all little-endian:
  /// byte 0 = package type id (0 = pose);
  /// pose: bytes 1..28 = float32 position x, y, z and rotation x, y, z, w (app coordinates),
  /// then optionally bytes 29..36 = int64 time stamp of the sender in nanoseconds.
  /// </summary>
  public static class BluetoothPackageConverter {
    private const int POSE_LENGTH = 1 + 7 * 4;
    private const int POSE_WITH_TIMESTAMP_LENGTH = POSE_LENGTH + 8;

    /// <summary>
    /// -1 for an empty packet.
    /// </summary>
    public static int GetPackageTypeId(byte[] data) {
      return data.Length > 0 ? data[0] : -1;
    }

    /// <summary>
    /// On a packet too short for a pose, gives the zero position and identity rotation and
    /// returns false.
    /// </summary>
    public static bool ParsePositionRotation(byte[] data, out Vector3 position, out Quaternion rotation) {
      if (data.Length < POSE_LENGTH) {
        position = Vector3.zero;
        rotation = Quaternion.identity;
        return false;
      }
      position = new Vector3(readFloat(data, 0), readFloat(data, 1), readFloat(data, 2));
      rotation = new Quaternion(readFloat(data, 3), readFloat(data, 4), readFloat(data, 5), readFloat(data, 6));
      return true;
    }

    public static bool ParseTimeStamp(byte[] data, out long timestamp) {
      if (data.Length < POSE_WITH_TIMESTAMP_LENGTH) {
        timestamp = 0;
        return false;
      }
      timestamp = BinaryPrimitives.ReadInt64LittleEndian(data.AsSpan(POSE_LENGTH));
      return true;
    }

    private static float readFloat(byte[] data, int index) {
      return BinaryPrimitives.ReadSingleLittleEndian(data.AsSpan(1 + index * 4));
    }
  }
}
