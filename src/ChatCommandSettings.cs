/*
 * Registers chat slash-commands as static instances. Each constructor appends its instance to a
 * shared static list, so declaring a field is enough to register a command. A typed line is first
 * stored with SetCurrentUserCommand. TryExecuteAnyMatchingCommand then checks the base word and
 * the user role against each enabled entry in declaration order and runs that entry's delegate,
 * which reads its arguments back through GetStringAt and GetFloatAt. Some delegates send a message
 * through Engine.Main.SendClass. The listing methods filter the same registry for character menus
 * and for chat help.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChatCommandSettings
{
    /// <summary>
    /// Shared registry filled by the constructor. It is declared above the command fields because
    /// static initializers run in text order: this null assignment runs first, and moving it below
    /// them would wipe the list they had already built.
    /// </summary>
    private static List<ChatCommandSettings> _Commands = null;

    /// <summary>
    /// Returns the first enabled command, in declaration order, whose base word equals baseCommand,
    /// whose roles include role and whose delegate returns true. A delegate returning false or null
    /// lets the search go on, and null comes back if nothing succeeds. SetCurrentUserCommand must
    /// be called first, since delegates read their arguments from that stored line.
    /// </summary>
    public static ChatCommandSettings TryExecuteAnyMatchingCommand(string baseCommand, EnumUserRole role)
    {
        foreach(ChatCommandSettings c in _Commands)
        {
            if (!c.IsDisabled && c.TryExecute(baseCommand, role))
            {
                return c;
            }
        }

        return null;
    }

    /// <summary>
    /// Builds a fresh list for a menu. Disabled commands are dropped, self-only ones pass only with
    /// includeForMyself, and with isOnlyCommandsOnCharacterMenu true only character-menu commands
    /// pass; the role check comes last. Example: for GUEST with the defaults, /p and /exchange
    /// pass, /sit and /sleep are left out as self-only, and /addfriend is left out as disabled.
    /// </summary>
    public static List<ChatCommandSettings> GetCommandsListFor(EnumUserRole role, bool isOnlyCommandsOnCharacterMenu = true, bool includeForMyself = false)
    {
        List<ChatCommandSettings> newCommandList = new List<ChatCommandSettings>();

        foreach (ChatCommandSettings c in _Commands)
        {
            if (!c.IsDisabled && (!c.IsOnlyForMyselfUsage || (c.IsOnlyForMyselfUsage && includeForMyself)))
            {
                if(!isOnlyCommandsOnCharacterMenu || (isOnlyCommandsOnCharacterMenu && c.IsOnCharacterMenu))
                {
                    if (c.IsAllowedForRole(role))
                    {
                        newCommandList.Add(c);
                    }
                }
            }
        }

        return newCommandList;
    }

    /// <summary>
    /// Prints a header, then one chat line per enabled command that role may use, each being the
    /// template with placeholders filled by GetDefaultTemplateWithValues using the current
    /// account's player name. The menu and self-only flags are not checked here, so self-only and
    /// non-menu commands are printed as well.
    /// </summary>
    public static List<ChatCommandSettings> DisplayCommandsListFor(EnumUserRole role)
    {
        CanvasInterface.Instance.AddCanalMessage("--------- Commands available --------", EnumCanalMessageType.INFO_GAME);

        List<ChatCommandSettings> newCommandList = new List<ChatCommandSettings>();

        foreach (ChatCommandSettings c in _Commands)
        {
            if (!c.IsDisabled && c.IsAllowedForRole(role))
            {
                CanvasInterface.Instance.AddCanalMessage(c.GetDefaultTemplateWithValues(Engine.GetAccount().playername), EnumCanalMessageType.INFO_GAME);
            }
        }

        return newCommandList;
    }

    /// <summary>
    /// A delegate that only returns true marks the command as handled on a match without sending
    /// anything from this class.
    /// </summary>
    public static ChatCommandSettings COMMAND_SETTINGS_GLOBAL_MESSAGE =
    new ChatCommandSettings("/all <message:>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR,
            (command) =>
            {
                return true;
            }
        );
    public static ChatCommandSettings COMMAND_SETTINGS_STAFF_MESSAGE =
    new ChatCommandSettings("/staff <message:>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR,
            (command) =>
            {
                return true;
            }
        );
    public static ChatCommandSettings COMMAND_SETTINGS_PRIVATE_MESSAGE =
     new ChatCommandSettings("/p <playername> <message:>",
         EnumMultipleRoles.EVERYONE, (command) =>
            {
                return true;
            },
            isOnCharacterMenu: true
     );
    public static ChatCommandSettings COMMAND_SETTINGS_EXCHANGE =
    new ChatCommandSettings("/exchange <playername>",
        EnumMultipleRoles.EVERYONE, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_ADD_FRIEND =
    new ChatCommandSettings("/addfriend <playername>",
        EnumMultipleRoles.EVERYONE, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true,
        isDisabled: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_SIT =
    new ChatCommandSettings("/sit",
            EnumMultipleRoles.EVERYONE, (command) =>
            {
                return true;
            },
            isOnCharacterMenu: true,
            isOnlyForMyselfUsage: true
     );
    public static ChatCommandSettings COMMAND_SETTINGS_SLEEP =
 new ChatCommandSettings("/sleep",
         EnumMultipleRoles.EVERYONE, (command) =>
         {
             // Only the posture id is sent; the stored line is not read, since /sleep takes no
             // arguments.
             Engine.Main.SendClass(new CTSSetPosture() { PostureId = "sleep" });
             return true;
         },
         isOnCharacterMenu: true,
         isOnlyForMyselfUsage: true,
         isDisabled: false
  );
    public static ChatCommandSettings COMMAND_SETTINGS_SET_CENTER =
    new ChatCommandSettings("/center <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            // With no name given, GetStringAt falls back to the own player name, so the command
            // targets oneself; the target is moved to the local account's current room at position
            // 0,0.
            Engine.Main.SendClass(new CTSTeleportMapCommand() { Username = command.GetStringAt(1, Engine.GetAccount().playername), Map = Engine.GetAccount().roomName, X = 0f, Y = 0f });
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_SET_COLOR =
    new ChatCommandSettings("/color <playername> <htmlColor:#FF0000>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            // The SendClass result is returned as is, so a false result lets
            // TryExecuteAnyMatchingCommand go on to the next entry. The default colour string is
            // used when the third word is missing.
            return Engine.Main.SendClass(new CTSApplyEffect() { Username = command.GetStringAt(1, Engine.GetAccount().playername), characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_COLOR, stringValue = command.GetStringAt(2, "red") } });
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_SET_SIZE =
    new ChatCommandSettings("/size <playername> <floatValue:0.5>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            // The third word is parsed as the size. "/size x" has only two words and "/size x abc"
            // fails to parse, so both fall back to 0.75, not the 0.5 shown in the template.
            Engine.Main.SendClass(new CTSApplyEffect() { Username = command.GetStringAt(1, Engine.GetAccount().playername), characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_SIZE, floatValue = command.GetFloatAt(2, 0.75f) } });
            return true;
        },
        isOnCharacterMenu: true
    );

 
    public static ChatCommandSettings COMMAND_SETTINGS_SET_SIZE_BIG =
    new ChatCommandSettings("/big <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_SET_SIZE_SMALL =
        new ChatCommandSettings("/small <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    
    public static ChatCommandSettings COMMAND_SETTINGS_SET_FLIP =
    new ChatCommandSettings("/flip <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true,
        isDisabled: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_SET_RESET =
    new ChatCommandSettings("/reset <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            Engine.Main.SendClass(new CTSApplyEffect() { Username = command.GetStringAt(1, Engine.GetAccount().playername), characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_RESET } });
            return true;
        },
        isOnCharacterMenu: true
    );


    public static ChatCommandSettings COMMAND_SETTINGS_SET_ALPHA =
    new ChatCommandSettings("/alpha <playername> <floatValue:0.5>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            Engine.Main.SendClass(new CTSApplyEffect() { Username = command.GetStringAt(1, Engine.GetAccount().playername), characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_OPACITY, floatValue = command.GetFloatAt(2, 0.75f) } });
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_SET_BLUE =
    new ChatCommandSettings("/blue <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            // The /blue template has only two words, so index 2 always yields the default: "/blue
            // x" is too short, and "/blue x y" has more words than the template, which also
            // returns the default.
            return Engine.Main.SendClass(new CTSApplyEffect() { Username = command.GetStringAt(1, Engine.GetAccount().playername), characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_COLOR, stringValue = command.GetStringAt(2, "#0000FF") } });
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_SET_RED =
        new ChatCommandSettings("/red <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_SET_GREEN =
        new ChatCommandSettings("/green <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_SET_YELLOW =
        new ChatCommandSettings("/yellow <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_SET_DEFORMATION1 =
        new ChatCommandSettings("/deformation1 <playername>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true,
        isDisabled: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_KICK =
        new ChatCommandSettings("/kick <playername> <floatValue:0.5>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_TP_P2P =
        new ChatCommandSettings("/tp <playername> <playername2>",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_TP_MAP =
    new ChatCommandSettings("/tpmap <playername> map_0_0",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_HOME =
    new ChatCommandSettings("/home <playername>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            // Sends the target, or oneself when no name is given, to a fixed map at 0,0.
            Engine.Main.SendClass(new CTSTeleportMapCommand() { Username = command.GetStringAt(1, Engine.GetAccount().playername), Map = "Map_0_0", X = 0f, Y = 0f });
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_JAIL =
    new ChatCommandSettings("/jail <playername>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            // Works like /home but with a different fixed map and position.
            Engine.Main.SendClass(new CTSTeleportMapCommand() { Username = command.GetStringAt(1, Engine.GetAccount().playername), Map = "Map_-2_0", X = 7.106f, Y = -1.214f });
            return true;
        },
        isOnCharacterMenu: true
    );
    public static ChatCommandSettings COMMAND_SETTINGS_FREE =
    new ChatCommandSettings("/free <playername>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            // Passes the target name to the canvas; no message is sent from this delegate.
            CanvasInterface.Instance.FreeSomeone(command.GetStringAt(1, Engine.GetAccount().playername));
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_MUTE =
    new ChatCommandSettings("/mute <playername> <floatValue:60>",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            // Mute length in seconds, 60 when the third word is missing or not a number.
            Engine.Main.SendClass(new CTSMuteCommand() { Username = command.GetStringAt(1, Engine.GetAccount().playername), TimeSeconds = command.GetFloatAt(2, 60f) });
            return true;
        },
        isOnCharacterMenu: true
    );

    public static ChatCommandSettings COMMAND_SETTINGS_ALL_CLOTHES =
    new ChatCommandSettings("/allclothes",
        EnumMultipleRoles.ADMIN, (command) =>
        {
            // Calls the wardrobe panel found on the canvas; only the ADMIN group may run this.
            CanvasInterface.Instance.goPanelWardrobe.GetComponent<PanelWardrobe>().UnlockAll();

            return true;
        },
        isOnCharacterMenu: false
    );

    public static ChatCommandSettings COMMAND_LIST_COMMANDS_ROLE_GUEST =
    new ChatCommandSettings("/commandsguest",
        EnumMultipleRoles.EVERYONE, (command) =>
        {
            // The role passed in is fixed, so this lists what a guest may use whatever the
            // caller's own role is.
            ChatCommandSettings.DisplayCommandsListFor(EnumUserRole.GUEST);
            return true;
        },
        isOnCharacterMenu: false
    );

    public static ChatCommandSettings COMMAND_LIST_COMMANDS_ROLE_USER =
    new ChatCommandSettings("/commandsuser",
        EnumMultipleRoles.EVERYONE_EXCEPT_GUEST, (command) =>
        {
            ChatCommandSettings.DisplayCommandsListFor(EnumUserRole.USER);
            return true;
        },
        isOnCharacterMenu: false
    );

    public static ChatCommandSettings COMMAND_LIST_COMMANDS_ROLE_MODO =
    new ChatCommandSettings("/commandsmodo",
        EnumMultipleRoles.ADMIN_MODO, (command) =>
        {
            ChatCommandSettings.DisplayCommandsListFor(EnumUserRole.MODO);
            return true;
        },
        isOnCharacterMenu: false
    );

    public static ChatCommandSettings COMMAND_LIST_COMMANDS_ROLE_ANIMATOR =
    new ChatCommandSettings("/commandsanimator",
        EnumMultipleRoles.ADMIN_MODO_ANIMATOR, (command) =>
        {
            ChatCommandSettings.DisplayCommandsListFor(EnumUserRole.ANIMATOR);
            return true;
        },
        isOnCharacterMenu: false
    );

    public static ChatCommandSettings COMMAND_LIST_COMMANDS_ROLE_ADMIN =
        new ChatCommandSettings("/commandsadmin",
           EnumMultipleRoles.ADMIN, (command) =>
           {
               ChatCommandSettings.DisplayCommandsListFor(EnumUserRole.ADMIN);
               return true;
           },
           isOnCharacterMenu: false
       );

    /// <summary>
    /// Command body; it gets this instance so it can read arguments through GetStringAt and
    /// GetFloatAt. A null delegate makes TryExecute always return false.
    /// </summary>
    private Func<ChatCommandSettings, bool?> FuncChatCommand;
    private string FullTemplate;
    /// <summary>
    /// Static, so one typed line is shared by all instances. The argument getters split it, so it
    /// must be set before they run; otherwise the Split call throws on null.
    /// </summary>
    private static string FullCurrentUserCommand;
    private bool IsOnCharacterMenu;
    private bool IsDisabled;
    private bool IsOnlyForMyselfUsage;
    private EnumUserRole[] Roles;

    /// <summary>
    /// Maps the role group to an explicit role array; the if-blocks are independent and at most one
    /// of them matches. The flags are stored as given, and the instance adds itself to the shared
    /// list, creating the list on first use.
    /// </summary>
    public ChatCommandSettings(string fullTemplate, EnumMultipleRoles requiredRoles, Func<ChatCommandSettings, bool?> funcToExecuteIfAllowedRole = null, bool isOnCharacterMenu = false, bool isOnlyForMyselfUsage = false, bool isDisabled = false)
    {
        FullTemplate = fullTemplate;
        if (requiredRoles == EnumMultipleRoles.ALL)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN, EnumUserRole.MODO, EnumUserRole.ANIMATOR };
        }

        if (requiredRoles == EnumMultipleRoles.ADMIN_MODO)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN, EnumUserRole.MODO };
        }

        if (requiredRoles == EnumMultipleRoles.ADMIN)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN };
        }

        if (requiredRoles == EnumMultipleRoles.ADMIN_ANIMATOR)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN, EnumUserRole.ANIMATOR };
        }

        if (requiredRoles == EnumMultipleRoles.EVERYONE)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN, EnumUserRole.MODO, EnumUserRole.ANIMATOR, EnumUserRole.USER, EnumUserRole.GUEST };
        }

        if (requiredRoles == EnumMultipleRoles.EVERYONE_EXCEPT_GUEST)
        {
            Roles = new EnumUserRole[] { EnumUserRole.ADMIN, EnumUserRole.MODO, EnumUserRole.ANIMATOR, EnumUserRole.USER};
        }

        IsOnCharacterMenu = isOnCharacterMenu;
        IsDisabled = isDisabled;
        IsOnlyForMyselfUsage = isOnlyForMyselfUsage;
        FuncChatCommand = funcToExecuteIfAllowedRole;

        if (_Commands == null)
        {
            _Commands = new List<ChatCommandSettings>();
        }

        _Commands.Add(this);
    }

    /// <summary>
    /// Stores the whole raw line, base word included, for the argument getters.
    /// </summary>
    public static void SetCurrentUserCommand(string command)
    {
        FullCurrentUserCommand = command;
    }

    private static string[] GetAllUserCommandParts()
    {
        // Splits on every single space, so two spaces in a row produce an empty word that still
        // takes up a position.
        return FullCurrentUserCommand.Split(" ");
    }

    /// <summary>
    /// Index 0 is the base word, so arguments start at 1. Example with the /size template: "/size x
    /// 1.5" has three words, no more than the template, so index 2 parses to 1.5 (float.Parse uses
    /// the current culture's decimal separator). A missing or unparsable word returns defaultValue.
    /// </summary>
    public float GetFloatAt(int paramIndexStartAt1, float defaultValue = 0.5f)
    {
        var commandParams = GetAllUserCommandParts();

        if(FullTemplate.Split(" ").Length < commandParams.Length) // more parts than the template; a value left out takes its default
        {
            return defaultValue;
        }

        if(commandParams.Length > paramIndexStartAt1)
        {
            try
            {
                return float.Parse(commandParams[paramIndexStartAt1]);
            }catch
            {

            }
        }

        return defaultValue;
    }
    /// <summary>
    /// Same checks as GetFloatAt, without parsing. Example for /p: "/p x hello world" has four
    /// words against a three-word template, so the message lookup returns the default instead of
    /// "hello".
    /// </summary>
    public string GetStringAt(int paramIndexStartAt1, string defaultValue = "")
    {
        var commandParams = GetAllUserCommandParts();

        if (FullTemplate.Split(" ").Length < commandParams.Length) // more parts than the template; a value left out takes its default
        {
            return defaultValue;
        }

        if (commandParams.Length > paramIndexStartAt1)
        {
            try
            {
                return commandParams[paramIndexStartAt1];
            }
            catch
            {

            }
        }

        return defaultValue;
    }

    public string GetCommandBase()
    {
        // Trims first so leading spaces in a template do not give an empty first word; "/color
        // <playername> ..." yields "/color".
        return (FullTemplate.Trim()).Split(" ")[0];
    }

    public bool TryExecute(string baseCommand, EnumUserRole role)
    {
        // Runs the delegate only when both the base word and the role match; GetValueOrDefault
        // turns a null result into false.
        if(FuncChatCommand != null && IsAllowed(baseCommand, role))
        {
            return FuncChatCommand(this).GetValueOrDefault();
        }

        return false;
    }

    private bool IsAllowedForRole(EnumUserRole role)
    {
        return Roles.Contains(role);
    }

    public bool IsAllowed(string baseCommand, EnumUserRole role)
    {
        return GetCommandBase() == baseCommand && IsAllowedForRole(role);
    }

    /// <summary>
    /// Builds a sample line. Each &lt;playername&gt; becomes username, a word with exactly one
    /// colon becomes the part after it with '&gt;' removed, and every other word stays as written.
    /// Example: "/color &lt;playername&gt; &lt;htmlColor:#FF0000&gt;" with username u gives "/color
    /// u #FF0000"; "/all &lt;message:&gt;" gives "/all " with an empty last word;
    /// "&lt;playername2&gt;" is kept unchanged.
    /// </summary>
    internal string GetDefaultTemplateWithValues(string username)
    {
        List<string> splitResult = new List<string>();

        foreach (string s in FullTemplate.Split(" "))
        {
            if (s == "<playername>")
            {
                splitResult.Add(username);
            }
            else
            {
                var parsed = s.Split(":");
                if (parsed.Length == 2)
                {
                    splitResult.Add(parsed[1].Replace(">", ""));
                }
                else
                {
                    splitResult.Add(s);
                }
            }
        }

        return String.Join(" ", splitResult.ToArray());
    }
}
