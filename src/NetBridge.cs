/*
 * A network message for a bridge event, carrying one of four event kinds, a ushort guid and, for
 * creation, a position and rotation. ToStream writes the base data first, then type as one byte,
 * guid, position and rotation. FromStream reads them back in the same order, so the two methods
 * must change together. Position and rotation are always sent and hold default values when the
 * shorter constructor was used.
 */
using UnityEngine;

/// <summary>
/// Обертка для мостов. Чтобы каждый раз не дублировать код
/// </summary>
public class NetBridge : NetTargetReliable {

    public enum TypeEvent : byte {

        CREATE = 1,
        DESTROY = 2,
        ENABLE = 3,
        DISABLE = 4,
    }

    public TypeEvent type;
    public ushort guid;

    // clone generate
    public Vector3 position;
    public Quaternion rotate;

    public NetBridge() {
    }

    public NetBridge(TypeEvent type, ushort guid, NetworkBridge.Address address) {
        this.type = type;
        this.guid = guid;
        this.address = address;
    }

    public NetBridge(TypeEvent type, ushort guid, NetworkBridge.Address address,
        Vector3 position, Quaternion rotate) {
        this.type = type;
        this.guid = guid;
        this.address = address;

        this.position = position;
        this.rotate = rotate;
    }

    public override void ToStream(NetData.StreamController stream) {
        base.ToStream(stream);

        stream.Write((byte)type).
            Write(guid).
            Write(position).
            Write(rotate);
    }

    public override void FromStream(NetData.StreamController stream) {
        base.FromStream(stream);

        type = (TypeEvent)stream.ReadByte();
        guid = stream.ReadUshort();
        position = stream.ReadVector3();
        rotate = stream.ReadQuaternion();
    }
}
