/*
 * Declares integer-backed enums for camera capture, license results, button styles, dialog
 * results, months, banner sizes, match, achievement and connection states, and status and result
 * codes, plus a struct of four unsigned integers; none of them carries logic.
 */
using UnityEngine;

public enum AN_CameraCaptureType : int
{
	Thumbnail,
	FullSizePhoto
}

public enum AN_LicenseRequestResult : int
{
	RESULT_LICENSED,
	RESULT_RETRY,
	RESULT_NOT_LICENSED,
	ERROR_CHECK_IN_PROGRESS,
	ERROR_INVALID_PACKAGE_NAME,
	ERROR_INVALID_PUBLIC_KEY,
	ERROR_MISSING_PERMISSION,
	ERROR_NON_MATCHING_UID,
	ERROR_NOT_MARKET_MANAGED,
	ERROR_UNKNOWN
}

public enum AN_PlusBtnAnnotation : int
{
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE,
	ANNOTATION_INLINE
}

public enum AN_PlusBtnSize : int
{
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}

public enum AdroidActivityResultCodes : int
{
	/// <summary>
	/// Every value is explicit, so RESULT_OK stays -1 and RESULT_CANCELED stays 0 whatever order
	/// the members are written in.
	/// </summary>
	RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1
}

public enum AndroidCameraImageFormat : int
{
	JPG,
	PNG
}

public enum AndroidDialogResult : int
{
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED,
	CLOSED
}

public enum AndroidMonth : int
{
	JANUARY,
	FEBRUARY,
	MARCH,
	APRIL,
	MAY,
	JUNE,
	JULY,
	AUGUST,
	SEPTEMBER,
	OCTOBER,
	NOVEMBER,
	DECEMBER
}

public enum GADBannerSize : int
{
	/// <summary>
	/// Numbering starts at 1, so BANNER is 1 and MEDIUM_RECTANGLE is 5, and a default or zero value
	/// matches no member.
	/// </summary>
	BANNER = 1,
	SMART_BANNER,
	FULL_BANNER,
	LEADERBOARD,
	MEDIUM_RECTANGLE
}

public enum GADInAppResolution : int
{
	RESOLUTION_SUCCESS,
	RESOLUTION_FAILURE,
	RESOLUTION_INVALID_PRODUCT,
	RESOLUTION_CANCELLED
}

public enum GK_CollectionType : int
{
	/// <summary>
	/// GLOBAL is 1 and FRIENDS 0, the reverse of GPCollectionType below, so an integer cast from
	/// one enum to the other swaps them.
	/// </summary>
	GLOBAL = 1,
	FRIENDS = 0
}

public enum GK_InviteRecipientResponse : int
{
	Accepted,
	Declined,
	Failed,
	Incompatible,
	UnableToConnect,
	NoAnswer
}

public enum GK_MatchSendDataMode : int
{
	RELIABLE,
	UNRELIABLE
}

public enum GK_MatchType : int
{
	TurnBased = 0,
	RealTime = 1
}

public enum GK_PhotoSize : int
{
	GKPhotoSizeSmall,
	GKPhotoSizeNormal
}

public enum GK_PlayerConnectionState : int
{
	Unknown,
	Connected,
	Disconnected
}

public enum GK_TimeSpan : int
{
	/// <summary>
	/// Values run downward, so TODAY is 0 and is the default value, not ALL_TIME.
	/// </summary>
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0
}

public enum GK_TurnBasedMatchOutcome : int
{
	None,
	Quit,
	Won,
	Lost,
	Tied,
	TimeExpired,
	First,
	Second,
	Third,
	Fourth
}

public enum GK_TurnBasedMatchStatus : int
{
	Unknown,
	Open,
	Ended,
	Matching
}

public enum GK_TurnBasedParticipantStatus : int
{
	Unknown,
	Invited,
	Declined,
	Matching,
	Active,
	Done
}

public enum GPAchievementState : int
{
	/// <summary>
	/// STATE_UNLOCKED is 0, so an unset field of this type reads as unlocked.
	/// </summary>
	STATE_UNLOCKED = 0,
	STATE_REVEALED = 1,
	STATE_HIDDEN = 2
}

public enum GPAchievementType : int
{
	TYPE_STANDARD = 0,
	TYPE_INCREMENTAL = 1
}

public enum GPBoardTimeSpan : int
{
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0
}

public enum GPCollectionType : int
{
	GLOBAL,
	FRIENDS
}

public enum GPConnectionState : int
{
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public enum GPGameRequestType : int
{
	/// <summary>
	/// No member is 0, so the default value of this enum is unnamed.
	/// </summary>
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}

public enum GPLogLevel : int
{
	VERBOSE,
	INFO,
	WARNING,
	ERROR
}

public enum GP_AppStateStatusCodes : int
{
	STATUS_OK = 0,
	STATUS_INTERNAL_ERROR = 1,
	STATUS_CLIENT_RECONNECT_REQUIRED = 2,
	STATUS_NETWORK_ERROR_STALE_DATA = 3,
	STATUS_NETWORK_ERROR_NO_DATA = 4,
	STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5,
	STATUS_NETWORK_ERROR_OPERATION_FAILED = 6,
	STATUS_DEVELOPER_ERROR = 7,
	/// <summary>
	/// Numbering skips 8 to 13 and jumps to 2000 for the write and key codes, so the values are not
	/// a contiguous range and cannot serve as array indexes.
	/// </summary>
	STATUS_INTERRUPTED = 14,
	STATUS_TIMEOUT = 15,
	STATUS_WRITE_OUT_OF_DATE_VERSION = 2000,
	STATUS_WRITE_SIZE_EXCEEDED = 2001,
	STATUS_STATE_KEY_NOT_FOUND = 2002,
	STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003
}

public enum GP_GamesActivityResultCodes : int
{
	RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1,
	RESULT_RECONNECT_REQUIRED = 10001,
	RESULT_SIGN_IN_FAILED = 10002,
	RESULT_LICENSE_FAILED = 10003,
	RESULT_APP_MISCONFIGURED = 10004,
	RESULT_LEFT_ROOM = 10005,
	RESULT_NETWORK_FAILURE = 10006,
	RESULT_SEND_REQUEST_FAILED = 10007,
	RESULT_INVALID_ROOM = 10008
}

/// <summary>
/// A value type of four unsigned 32-bit fields; assignment copies all four, and a default instance
/// has each at zero.
/// </summary>
struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
