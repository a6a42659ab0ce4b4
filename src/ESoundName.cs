/// <summary>
/// The game's music and sound clips; AudioManager loads each by its name.
/// </summary>
public enum ESoundName
{
	music_map,
	music_menu,
	sound_battle,
	sound_collect001,
	sound_collect002,
	sound_collect003,
	sound_dig003,
	sound_dig004,
	sound_dig005,
	sound_effect001,
	sound_fail,
	sound_hero001,
	sound_logo,
	sound_monster002,
	sound_monster003,
	sound_monster004,
	sound_monster005,
	sound_part010,
	sound_part011,
	sound_part014,
	sound_part015,
	sound_uifight003,
	sound_victory
}
