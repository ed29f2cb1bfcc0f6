/*
 * Turns network packets into byte arrays and back. Each concrete NetData subclass gets a one-byte
 * ID from its place in a name-sorted list built when the type loads. ToByte writes that ID and
 * then the subclass's ToStream fields. CreateFrom reads byte 0, creates the matching type and lets
 * FromStream read the rest. StreamController wraps a MemoryStream with typed Write/Read pairs, and
 * its array helpers pick element overloads by reflection, so both ends must share the same
 * subclasses and field order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using UnityEngine;
/// <summary>
/// 用來在網路上傳的資料封包
/// </summary>
public abstract class NetData
{
    /// <summary>
    /// Maps each one-byte ID to its packet type. This field must stay above _reverseTypeTable,
    /// because static fields initialise in textual order and the reverse table is built from this
    /// one.
    /// </summary>
    public static Dictionary<byte, Type> _typeTable = _InitTable();
    public static Dictionary<Type, byte> _reverseTypeTable = _ReverseInitTable(_typeTable);

    static private Dictionary<byte, Type> _InitTable()
    {
        // The ID is the index in this name-sorted list, so adding, removing or renaming a subclass
        // shifts later IDs; both ends must run the same set of types.
        var values = Assembly.GetExecutingAssembly().GetTypes().Where(p => p.IsSubclassOf(typeof(NetData)) && !p.IsAbstract).OrderBy(x => x.Name).ToArray();
        Dictionary<byte, Type> resDic = new Dictionary<byte, Type>();
        for (int i = 0; i < values.Length; i++)
        {
            // The byte cast limits the table to 256 types: a 257th would wrap to key 0, and Add
            // would throw on the duplicate key.
            resDic.Add((byte)i, values[i]);
        }
        return resDic;
    }

    static private Dictionary<Type, byte> _ReverseInitTable(Dictionary<byte, Type> typeTable)
    {
        Dictionary<Type, byte> resDic = new Dictionary<Type, byte>();
        foreach (var item in typeTable)
            resDic.Add(item.Value, item.Key);
        return resDic;
    }

    /// <summary>
    /// Activator needs a public parameterless constructor on the concrete class; FromByte then
    /// fills the new instance from the bytes after the ID.
    /// </summary>
    static public NetData CreateFrom(byte[] data)
    {
        var newData = (NetData)Activator.CreateInstance(ExtractType(data));
        newData.FromByte(data);
        return newData;
    }

    /// <summary>
    /// Throws ArgumentException on an empty array and NotSupportedException when byte 0 is not in
    /// _typeTable.
    /// </summary>
    static public Type ExtractType(byte[] data)
    {
        if (data.Length > 0)
        {
            Type resultType = null;
            if (_typeTable.TryGetValue(data[0], out resultType))
                return resultType;
            else
                throw new NotSupportedException("Can't found this type NetData, ID: " + (int)data[0]);
        }
        else
            throw new ArgumentException("Data length == 0");
    }
    /// <summary>
    /// 轉型成封包串流
    /// </summary>
    private StreamController GetStream()
    {
        // The ID is written first so that ExtractType finds it at byte 0.
        return new StreamController(null).WriteID(ID);
    }
    /// <summary>
    /// 轉型成封包串流
    /// </summary>
    private StreamController GetStream(byte[] data)
    {
        // The received array is wrapped read-only, and the ID byte is skipped so the position sits
        // on the first body field.
        return new StreamController(data).GapID();
    }
    /// <summary>
    /// 封包ID
    /// </summary>
    public byte ID
    {
        get { return _reverseTypeTable[this.GetType()]; }
    }
    /// <summary>
    /// 封包大小
    /// </summary>
    public int size
    {
        // Serialises the whole packet on every access; for example, a NetPing is 1 ID byte + 1
        // bool byte + 4 float bytes = 6.
        get { return ToByte().Length; }
    }
    /// <summary>
    /// 取得傳輸位元
    /// </summary>
    public byte[] ToByte()
    {
        StreamController stream = GetStream();
        ToStream(stream);
        return stream.GetDispose();
    }
    /// <summary>
    /// 儲存當前從位元轉換
    /// </summary>
    public void FromByte(byte[] data)
    {
        using (StreamController stream = GetStream(data))
            FromStream(stream);
    }

    // 轉換成 Stream 後打尾 in
    public abstract void ToStream(StreamController stream);
    // 取得 Stream 後解碼 out
    public abstract void FromStream(StreamController stream);

    /// <summary>
    /// 是否需要可靠傳輸
    /// </summary>
    public virtual bool isReliable { get { return false; } }

    /// <summary>
    /// 封包串流包住的操作類別
    /// </summary>
    public class StreamController : IDisposable
    {
        private MemoryStream _stream;
        public StreamController(byte[] data)
        {
            // Without data the stream is empty and growable; with data it wraps the caller's array
            // as non-writable, so Write calls on a reading controller throw NotSupportedException.
            _stream = data == null ? new MemoryStream() : new MemoryStream(data, false);
            _stream.Seek(0, SeekOrigin.Begin);
        }
        /// <summary>
        /// Holds the public overloads named exactly Write, searched by parameter type; WriteID and
        /// WriteObjs are not in this list.
        /// </summary>
        private static MethodInfo[] _dynamicWriteMethods = typeof(StreamController).GetMethods().Where(p => p.Name == "Write").ToArray();
        /// <summary>
        /// Holds the public methods whose names start with Read, searched by return type; ReadByte
        /// and ReadID both return byte and read the same single byte, whichever comes first.
        /// </summary>
        private static MethodInfo[] _dynamicReadMethods = typeof(StreamController).GetMethods().Where(p => p.Name.IndexOf("Read") == 0).ToArray();

        // 關閉物件
        public void Dispose()
        {
            _stream.Dispose();
            // After Dispose the controller cannot be reused, since every method dereferences
            // _stream.
            _stream = null;
        }
        /// <summary>
        /// 取得串流資料並關閉串流
        /// </summary>
        public byte[] GetDispose()
        {
            byte[] result = _stream.ToArray();
            _stream.Dispose();
            return result;
        }
        /// <summary>
        /// 跳過所有必須資訊
        /// </summary>
        public StreamController GapID()
        {
            ReadID();
            return this;
        }
        #region 寫入封包
        // byte
        public StreamController Write(byte data)
        {
            _stream.WriteByte(data);
            return this;
        }
        // byte[]
        public StreamController Write(byte[] data)
        {
            _stream.Write(data, 0, data.Length);
            return this;
        }
        // bool
        public StreamController Write(bool data)
        {
            // A bool takes one byte, 1 or 0; ReadBool treats any nonzero byte as true.
            _stream.WriteByte((byte)(data ? 1 : 0));
            return this;
        }
        // int
        public StreamController Write(int data)
        {
            // BitConverter uses the host's byte order, so sender and receiver must share
            // endianness; int and float take 4 bytes, long and double 8, short and ushort 2.
            _stream.Write(BitConverter.GetBytes(data), 0, 4);
            return this;
        }
        // long
        public StreamController Write(long data)
        {
            _stream.Write(BitConverter.GetBytes(data), 0, 8);
            return this;
        }
        // Int16
        public StreamController Write(short data)
        {
            _stream.Write(BitConverter.GetBytes(data), 0, 2);
            return this;
        }
        // UInt16
        public StreamController Write(ushort data)
        {
            _stream.Write(BitConverter.GetBytes(data), 0, 2);
            return this;
        }
        // float
        public StreamController Write(float data)
        {
            _stream.Write(BitConverter.GetBytes(data), 0, 4);
            return this;
        }
        // double
        public StreamController Write(double data)
        {
            _stream.Write(BitConverter.GetBytes(data), 0, 8);
            return this;
        }
        // string
        public StreamController Write(string data)
        {
            // Writes the raw UTF-16 chars behind a short prefix that counts bytes, not chars: "ab"
            // writes 4 and then 4 bytes. The prefix only stays positive up to 16383 chars, and a
            // null string throws NullReferenceException.
            byte[] datas = new byte[data.Length * 2];
            Write((short)datas.Length);
            Buffer.BlockCopy(data.ToCharArray(), 0, datas, 0, datas.Length);
            _stream.Write(datas, 0, datas.Length);
            return this;
        }
        // 封包ID
        public StreamController WriteID(byte data)
        {
            return Write(data);
        }
        // Vector2
        public StreamController Write(Vector2 data)
        {
            return Write(data.x).Write(data.y);
        }
        // Vector3
        public StreamController Write(Vector3 data)
        {
            return Write(data.x).Write(data.y).Write(data.z);
        }
        // Quaternion
        public StreamController Write(Quaternion data)
        {
            // A rotation is sent as its three Euler angles (12 bytes). ReadQuaternion rebuilds it
            // with Quaternion.Euler, so its components can differ by rounding or sign.
            return Write(data.eulerAngles);
        }
        // Address: NetworkBridge.Address
        public StreamController Write(NetworkBridge.Address address)
        {
            // This order must match ReadAddress, which reads localId as a ushort and then senderId
            // as a string.
            return Write(address.localId).Write(address.senderId);
        }
        // Generic.Array = T[]
        public StreamController Write<T>(T[] data)
        {
            // Picks the Write overload whose parameter type is exactly T; int[] { 5, 6 } writes
            // short 2 and then two 4-byte ints. A T with no exact overload, such as object, throws
            // NotImplementedException before anything is written.
            var elementWriter = _dynamicWriteMethods.FirstOrDefault(p => p.GetParameters().First().ParameterType == typeof(T));
            if (elementWriter != null)
            {
                // The count is sent as a short, which limits arrays to 32767 elements.
                Write((short)data.Length);
                for (int i = 0; i < data.Length; i++)
                    elementWriter.Invoke(this, new object[] { data[i] });
            }
            else
                throw new NotImplementedException("This type of array do not support: " + typeof(T).Name);
            return this;
        }
        // Generic.Array = T[]
        public StreamController Write<T>(T[] data, Action<StreamController, T> elementWriter)
        {
            // For element types with no built-in overload the caller supplies the writer; pair it
            // with the ReadArray overload that takes a matching reader.
            Write((short)data.Length);
            for (int i = 0; i < data.Length; i++)
                elementWriter(this, data[i]);
            return this;
        }
        // Generic.Array = Object[]
        public StreamController WriteObjs(object[] data)
        {
            Write((short)data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                // Each element's exact runtime type must have a Write overload; a null element
                // throws NullReferenceException at GetType.
                var elementWriter = _dynamicWriteMethods.FirstOrDefault(p => p.GetParameters().First().ParameterType == data[i].GetType());
                if (elementWriter != null)
                {
                    // The type's short Name goes before each value so ReadObjs can find a reader
                    // by return-type name; for example, 3 becomes the string "Int32" followed by 4
                    // bytes.
                    Write(data[i].GetType().Name);
                    elementWriter.Invoke(this, new object[] { data[i] });
                }
                else
                    throw new NotImplementedException("This type of array do not support: " + data[i].GetType().Name);
            }
            return this;
        }
        #endregion

        #region 讀取封包
        // byte
        public byte ReadByte()
        {
            // At the end of the data MemoryStream.ReadByte returns -1, which this cast turns into
            // 255.
            return (byte)_stream.ReadByte();
        }
        // byte[]
        public byte[] ReadBytes(int size)
        {
            byte[] datas = new byte[size];
            // Near the end of the data Read returns fewer bytes without throwing, and the rest of
            // the buffer stays zero; the fixed-size reads below behave the same way.
            _stream.Read(datas, 0, datas.Length);
            return datas;
        }
        // bool
        public bool ReadBool()
        {
            return _stream.ReadByte() != 0;
        }
        // int
        public int ReadInt()
        {
            byte[] data = new byte[4];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToInt32(data, 0);
        }
        // long
        public long ReadLong()
        {
            byte[] data = new byte[8];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToInt64(data, 0);
        }
        // short
        public short ReadShort()
        {
            byte[] data = new byte[2];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToInt16(data, 0);
        }
        // ushort
        public ushort ReadUshort()
        {
            byte[] data = new byte[2];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToUInt16(data, 0);
        }
        // float
        public float ReadFloat()
        {
            byte[] data = new byte[4];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToSingle(data, 0);
        }
        // double
        public double ReadDouble()
        {
            byte[] data = new byte[8];
            _stream.Read(data, 0, data.Length);
            return BitConverter.ToDouble(data, 0);
        }
        // string
        public string ReadString()
        {
            short length = ReadShort();
            // The prefix counts bytes, so a prefix of 4 reads 4 bytes and yields 2 chars.
            byte[] datas = ReadBytes(length);
            char[] chars = new char[datas.Length / 2];
            Buffer.BlockCopy(datas, 0, chars, 0, datas.Length);
            return new string(chars);
        }
        // 封包ID
        public byte ReadID()
        {
            return ReadByte();
        }
        // Vector2
        public Vector2 ReadVector2()
        {
            float x = ReadFloat();
            float y = ReadFloat();
            return new Vector2(x, y);
        }
        // Vector3
        public Vector3 ReadVector3()
        {
            float x = ReadFloat();
            float y = ReadFloat();
            float z = ReadFloat();
            return new Vector3(x, y, z);
        }
        // Quaternion
        public Quaternion ReadQuaternion()
        {
            return Quaternion.Euler(ReadVector3());
        }
        // Address: NetworkBridge.Address
        public NetworkBridge.Address ReadAddress()
        {
            ushort x = ReadUshort();
            string y = ReadString();
            return new NetworkBridge.Address { localId = x, senderId = y };
        }
        // Generic.Array = T[]
        public T[] ReadArray<T>()
        {
            // The reader is matched by exact return type, so T must be a type that some Read
            // method returns; the short count is read first, then each element.
            var elementReader = _dynamicReadMethods.FirstOrDefault(p => p.ReturnType == typeof(T));
            if (elementReader != null)
            {
                T[] datas = new T[ReadShort()];
                for (int i = 0; i < datas.Length; i++)
                    datas[i] = (T)elementReader.Invoke(this, null);
                return datas;
            }
            else
                throw new NotImplementedException("This type of array do not support: " + typeof(T).Name);
        }
        // Generic.Array = T[]
        public T[] ReadArray<T>(Func<StreamController, T> elementReader)
        {
            // Reads the short count written by the matching Write overload, then calls the
            // supplied reader once per element.
            T[] datas = new T[ReadShort()];
            for (int i = 0; i < datas.Length; i++)
                datas[i] = elementReader(this);
            return datas;
        }
        // Generic.Array = Object[]
        public object[] ReadObjs()
        {
            object[] datas = new object[ReadShort()];
            for (int i = 0; i < datas.Length; i++)
            {
                var type = ReadString();
                // The reader is found by matching its return type's short Name to the written
                // name, such as "Single" for ReadFloat or "String" for ReadString.
                var elementReader = _dynamicReadMethods.FirstOrDefault(p => p.ReturnType.Name == type);
                if (elementReader != null)
                    datas[i] = elementReader.Invoke(this, null);
                else
                    throw new NotImplementedException("This type of array do not support: " + type);
            }
            return datas;
        }
        #endregion
    }
}
/// <summary>
/// 可靠資料
/// </summary>
public abstract class NetDataReliable : NetData
{
    public sealed override bool isReliable { get { return true; } }
}
/// <summary>
/// 目標資料
/// </summary>
public abstract class NetDataTarget : NetData
{
    /// <summary>
    /// ToStream writes the address first. NetMessage and NetSyncPos call base.ToStream and
    /// base.FromStream before their own fields, so the address leads their body.
    /// </summary>
    public NetworkBridge.Address address;
    public override void ToStream(StreamController stream) { stream.Write(address); }
    public override void FromStream(StreamController stream) { address = stream.ReadAddress(); }
}
/// <summary>
/// 檢測是否斷線Ping
/// </summary>
public class NetPing : NetData
{
    public bool isBack;
    public float time;
    public NetPing() { }
    public NetPing(bool isBack, float time)
    {
        this.isBack = isBack;
        this.time = time;
    }
    public override void ToStream(StreamController stream) { stream.Write(isBack).Write(time); }
    public override void FromStream(StreamController stream) { isBack = stream.ReadBool(); time = stream.ReadFloat(); }
}
/// <summary>
/// 可靠的 NetData
/// </summary>
public abstract class NetTargetReliable : NetDataTarget
{
    /// <summary>
    /// Adds reliable delivery to a packet that carries a target address; the override is sealed, so
    /// derived packets cannot turn it off.
    /// </summary>
    public sealed override bool isReliable { get { return true; } }
}
/// <summary>
/// 執行方法的封包
/// </summary>
public class NetMessage : NetTargetReliable
{
    public string method;
    public object[] paramz;
    public NetMessage() { }
    public NetMessage(string method, object[] paramz)
    {
        this.method = method;
        this.paramz = paramz;
    }
    /// <summary>
    /// The body is the address, then the method name, then paramz through WriteObjs, so paramz must
    /// be non-null and hold only types that WriteObjs supports.
    /// </summary>
    public override void ToStream(StreamController stream) { base.ToStream(stream); stream.Write(method).WriteObjs(paramz); }
    public override void FromStream(StreamController stream) { base.FromStream(stream); method = stream.ReadString(); paramz = stream.ReadObjs(); }
}
/// <summary>
/// 準備狀態資料
/// </summary>
public class NetReady : NetDataReliable
{
    public bool isReady;
    public NetReady() { }
    public NetReady(bool isReady)
    {
        this.isReady = isReady;
    }
    /// <summary>
    /// A NetReady packet is 2 bytes: the ID and one bool byte.
    /// </summary>
    public override void ToStream(StreamController stream) { stream.Write(isReady); }
    public override void FromStream(StreamController stream) { isReady = stream.ReadBool(); }
}
/// <summary>
/// 連線封包
/// </summary>
public class NetSession : NetDataReliable
{
    public long cpuTime;
    public ushort levelClone;
    public NetSession() { }
    public NetSession(long cpuTime, ushort levelClone)
    {
        this.cpuTime = cpuTime;
        this.levelClone = levelClone;
    }
    /// <summary>
    /// The body is 8 bytes of cpuTime and then 2 of levelClone, so the packet is 11 bytes with its
    /// ID.
    /// </summary>
    public override void ToStream(StreamController stream) { stream.Write(cpuTime).Write(levelClone); }
    public override void FromStream(StreamController stream) { cpuTime = stream.ReadLong(); levelClone = stream.ReadUshort(); }
}
/// <summary>
/// 同步位置
/// </summary>
public class NetSyncPos : NetDataTarget
{
    public Vector3 position;
    public Quaternion rotate;
    public Vector3 velocity;
    public NetSyncPos() { }
    public NetSyncPos(Vector3 position, Quaternion rotate, Vector3 velocity)
    {
        this.position = position;
        this.rotate = rotate;
        this.velocity = velocity;
    }
    /// <summary>
    /// After the address come 36 bytes: position, rotation as Euler angles, and velocity, each
    /// three floats.
    /// </summary>
    public override void ToStream(StreamController stream) { base.ToStream(stream); stream.Write(position).Write(rotate).Write(velocity); }
    public override void FromStream(StreamController stream) { base.FromStream(stream); position = stream.ReadVector3(); rotate = stream.ReadQuaternion(); velocity = stream.ReadVector3(); }
}
/// <summary>
/// 使用技能
/// </summary>
public class NetUseSkill : NetDataReliable
{
    public string skillName;
    public NetworkBridge.Address from;
    public NetworkBridge.Address to;
    public NetUseSkill() { }
    /// <summary>
    /// Takes each bridge's netAddress, so neither bridge may be null.
    /// </summary>
    public NetUseSkill(string skillName, NetworkBridge from, NetworkBridge to)
        : this(skillName, from.netAddress, to.netAddress) { }
    public NetUseSkill(string skillName, NetworkBridge.Address from, NetworkBridge.Address to)
    {
        this.skillName = skillName;
        this.from = from;
        this.to = to;
    }
    /// <summary>
    /// The body is the skill name followed by two addresses, source then target, and FromStream
    /// reads them in that order.
    /// </summary>
    public override void ToStream(StreamController stream) { stream.Write(skillName).Write(from).Write(to); }
    public override void FromStream(StreamController stream) { skillName = stream.ReadString(); from = stream.ReadAddress(); to = stream.ReadAddress(); }
    /// <summary>
    /// Looks up the bridge for each stored address through NetworkBridge.GetByAdress.
    /// </summary>
    public NetworkBridge GetFrom() { return NetworkBridge.GetByAdress(from); }
    public NetworkBridge GetTo() { return NetworkBridge.GetByAdress(to); }
}
