/*
 * Pairs a CommunicationResults value with an optional payload of type T for replies. The
 * result-only constructor sets Data to default(T), which is null for reference types and zero for
 * numeric ones.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public sealed class ResponseData<T>
  {
    [DataMember]
    [ProtoMember(1)]
    public CommunicationResults Result { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public T Data { get; private set; }

    private ResponseData()
    {
    }
    
    public ResponseData(CommunicationResults result, T data)
    {
      this.Result = result;
      this.Data = data; 
    }

    public ResponseData(CommunicationResults result)
    {
      this.Result = result;
      this.Data = default(T);
    }
  }
}
