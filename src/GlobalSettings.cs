/// <summary>
/// Game-wide tuning constants grouped by area: colors as hex strings, start values, message preview
/// timings, the game cycle, rating bounds, and storage, RAM and CPU capacities, costs and
/// thresholds. Warning thresholds are fractions of capacity that Server compares with its usage
/// ratios; for example, storage warns once StorageUsed / StorageCapacity reaches 0.8, which is 800
/// of the initial 1000 GB, and RAM at 6.4 of the initial 8 GB. Two static fields can change at
/// runtime: solutionNotAffordableColor starts as the dark pink color, and passwordRangeServiceUrl
/// is the base address to which PasswordAnalyzer appends a five-character hash prefix.
/// </summary>
public class GlobalSettings
{
    // Colors
    public const string COLOR_ICS_DARK_PINK = "#E21E79";
    public const string COLOR_ICS_LIGHT_PINK = "#FAD2E4";
    public const string COLOR_ICS_DARK_BLUE = "#061F63";
    public const string COLOR_ICS_LIGHT_BLUE = "#0072CE";
    public const string COLOR_ICS_VERY_LIGHT_BLUE = "#CCE3F5";
    public const string COLOR_WHITE = "#FFFFFF";
    public const string COLOR_BLACK = "#000000";

    // Start values
    public const int START_MONEY = 13;
    public const int START_TIME = 17;
    public const string START_DATE = "18.08.2025 23:59";

    // Buttons
    public const string BUTTON_ACTIVE_COLOR = "#061F63";
    public const string BUTTON_INACTIVE_COLOR = "#CCE3F5";

    // Message previews
    public const float MESSAGE_PREVIEW_DISPLAY_TIME = 4.5f;
    public const float MESSAGE_PREVIEW_FADE_OUT_DURATION = 1f;
    public const float MESSAGE_PREVIEW_FADE_IN_DURATION = 1f;

    // Game cycle
    public const float CYCLE_LENGTH = 10f;
    public const float INCIDENT_FREQUENCY = 11f;
    public const int INCOME_PER_USER = 2;
    public const float FAST_FORWARD_TIME_MOD = 2.5f;
    public const float REGULAR_TIME_MOD = 1f;

    // Rating and users
    public const int START_RATING = 3;
    public const int START_USERS = 0;
    public const int MIN_RATING = 1;
    public const int MAX_RATING = 5;

    // Storage
    public const int SERVER_STORAGE_INITIAL_CAPACITY_GB = 1000;
    public const int STORAGE_PER_USER_GB = 10;
    public const int STORAGE_UPGRADE_COST_SMALL = 10;
    public const int STORAGE_UPGRADE_AMOUNT_SMALL = 100;
    public const int STORAGE_UPGRADE_COST_BIG = 90;
    public const int STORAGE_UPGRADE_AMOUNT_BIG = 1000;
    public const float STORAGE_UPGRADE_DURATION = 3f;
    public const float SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD = 0.8f;

    // RAM
    public const int SERVER_RAM_INITIAL_CAPACITY_GB = 8;
    public const float SERVER_RAM_PER_USER_GB = 0.6f;
    public const int RAM_UPGRADE_COST_SMALL = 40;
    public const int RAM_UPGRADE_COST_BIG = 80;
    public const int RAM_UPGRADE_AMOUNT_SMALL = 16;
    public const int RAM_UPGRADE_AMOUNT_BIG = 32;
    public const float RAM_UPGRADE_DURATION = 10f;
    public const float SERVER_RAM_CAPACITY_WARNING_THRESHOLD = 0.8f;
    public const float SERVER_RAM_FULL_THRESHOLD = 0.9f;
    public const float MAX_RAM_FULL_TIME = 0.4f;
    public const int RAM_FULL_TOO_LONG_RATING = 2;

    // CPU
    public const float SERVER_CPU_LOAD_WARNING_THRESHOLD = 0.8f;
    public const float CPU_LOAD_PER_USER_START = 0.4f;
    public const float CPU_UPGRADE_LOAD_REDUCTION_1 = 0.01f;
    public const int CPU_UPGRADE_COST_BIG = 100;

    // Server upgrades
    public const float SERVER_UPGRADE_FACTOR_SMALL = 2f;
    public const float SERVER_UPGRADE_FACTOR_BIG = 4f;

    public const float RATING_USER_LEAVE_THRESHOLD = 2.9f;

    public static string solutionNotAffordableColor = COLOR_ICS_DARK_PINK;

    // Base address of the password range service; a run can point it at a stand-in on this machine.
    public static string passwordRangeServiceUrl = "https://api.pwnedpasswords.com/range/";
}
