/*
 * Declares a friends API whose methods do nothing beyond an assert. CheckNativePointer always
 * returns true, so each assert passes, the constructor keeps neither argument, and no method
 * passes anything on.
 */
using System.Runtime.CompilerServices;

namespace adsystem
{
	public class Friends
	{
    public Friends (Communicator communicator, IFriends listener)
    {
    }

    /// <summary>
    /// Releases friends instance. Once this method is called - this object is not valid.
    /// </summary>
    public void Release ()
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
    }

    public void SetId (int type, string id)
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
    }

    public void UnsetId (int type)
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
    }

    /// <summary>
    /// InviteFriends, RequestFriendsProgress and GetChallengers each return 0 whatever their input.
    /// </summary>
    public int InviteFriends (int type, string[] ids, int pointsType)
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
      return 0;
    }

    public void SetProgress (byte[] data)
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
    }

    public int RequestFriendsProgress (string[] friendIds)
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
      return 0;
    }

    public int GetChallengers ()
    {
      AdSystem.Assert (CheckNativePointer (), "Friends module is not initialised!");
      return 0;
    }

    #region Native methods
    /// <summary>
    /// There is no native handle to check, so this returns true.
    /// </summary>
    private bool CheckNativePointer ()
    {
      return true;
    }
    #endregion
  }
}
