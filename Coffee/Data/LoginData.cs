/*
 * Carries the credentials a client sends to log in. It is built only through Create, which stores
 * the password after passing it through Cryptor.ToMD5 rather than as given.
 */
namespace Coffee.Data
{
  using ProtoBuf;
  using Shark.Common;
  using System;
  using System.Runtime.Serialization;

  [DataContract]
  [ProtoContract]
  public class LoginData
  {
    [DataMember]
    [ProtoMember(1)]
    public string Username { get; private set; }

    [DataMember]
    [ProtoMember(2)]
    public string Password { get; private set; }

    [DataMember]
    [ProtoMember(3)]
    public CredentialTypes Type { get; private set; }

    private LoginData()
    {
    }

    public static LoginData Create(string username, string password, CredentialTypes type)
    {
      LoginData instance = new LoginData();
      instance.Username = username; 
      // Callers pass the raw password text, and the serialized object carries the value that
      // Cryptor.ToMD5 returns for it.
      instance.Password = Cryptor.ToMD5(password);
      instance.Type = type;
      return instance;
    }
  }
}
