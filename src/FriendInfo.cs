/*
 * Holds one friend's IDs, login name, role and hero stats as public fields.
 */
using UnityEngine;
using JaldeLio.Table;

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
