/// <summary>
/// Shared game enums. The rank order matters: PlayFabMatchmaker.CalculateRank goes up by rating.
/// </summary>
public enum ELO_RANK { BRONZE, SILVER, GOLD, PLATINUM, DIAMOND }

public enum MATCHTYPES { RANKED, FRIEND }

public enum PLAYFABSTATE { LOGGED_OUT, LOGGED_IN }

public delegate void LinkingEventDelegate();
