/*
 * Holds one friend's IDs, login name, role and hero stats as public fields.
 */
using UnityEngine;

public class FriendInfo
{
    public string UserID;
    public string loginName;
    public string Ownid;
    public int RoleID;
    public int HeroLevel;
    public int Quality;
    public int SkillLevel;
}
