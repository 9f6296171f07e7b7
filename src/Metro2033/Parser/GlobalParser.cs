/*
 * Turns the text notation of scenario data into objects: selection specs for spawns, squads,
 * stations, units, factions and squad behaviours, map point lookups, condition and value
 * expression trees, action lists and triggers. Suggestion parsers test the input against each
 * supported prefix ("[", "#", "@any", "@random", "@closest"), fall back to a single literal name
 * when none match, then call Init on the result. ParseCondition and ParseValue split recursively
 * at operators outside square brackets, using SearchForOuterOperand and IsBracketed. The leaves go
 * to ParseSingleCondition and ParseSingleValue, which pick a class by case-insensitive name prefix
 * and give it the text inside its brackets through PushSource. MapCore.Map is read only when
 * parsing "@player" factions and map point names.
 */
using Assets.Scripts.Core.Maps;
using Assets.Scripts.Global.Quest.Checkers;
using Assets.Scripts.Global.Quest.Executers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Metro2033.Parser
{
    public static class GlobalParser
    {
        /// <summary>
        /// Literal that ParseSingleCondition and ParseSingleAction turn into a null condition or
        /// action.
        /// </summary>
        public const string None = "none";

        /// <summary>
        /// Selection-mode prefixes, matched with StartsWith at the very start of the input; any
        /// text after them is read as a "[a*b]" list.
        /// </summary>
        public const string PrefixAll = "@any";
        public const string PrefixRandom = "@random";
        public const string PrefixClosest = "@closest";

        public const string PrefixHuman = "@human";
        public const string PrefixPlayer = "@player";

        /// <summary>
        /// A leading '#' marks a tag, and the rest of the string is the tag name.
        /// </summary>
        public const string PrefixTag = "#";

        /// <summary>
        /// Value prefixes handled by ParseSingleValue; the text after the colon is the payload.
        /// </summary>
        public const string PrefixReputation = "reputation:";
        public const string PrefixLocal = "local:";
        public const string PrefixGlobal = "global:";
        public const string PrefixPurchase = "purchase:";

        /// <summary>
        /// A leading '!' negates everything that follows it in the same string.
        /// </summary>
        public const string OperatorInverseCondition = "!";

        /// <summary>
        /// '?' separates triggers, '&gt;' splits one trigger in two, '&amp;' separates actions, '*'
        /// separates list items inside [ ], and ':' separates a squad behaviour from its target.
        /// </summary>
        public readonly static char[] SeparatorManyTriggers = new[] { '?' };
        public readonly static char[] SeparatorColumns = new[] { ';' };
        public readonly static char[] SeparatorTrigger = new[] { '>' };
        public readonly static char[] SeparatorActions = new[] { '&' };
        public readonly static char[] SeparatorArguments = new[] { ',' };
        public readonly static char[] SeparatorList = new[] { '*' };
        public readonly static char[] SeparatorConcrete = new[] { ':' };
        public readonly static char[] SeparatorParameter = new[] { '@' };
        public readonly static char[] SeparatorPoint = new[] { '.' };

        /// <summary>
        /// SearchForOuterOperand tries these in array order, and the first operator with an
        /// occurrence outside brackets wins, so the order sets precedence.
        /// </summary>
        public readonly static string[] OperatorsCondition = new[] { "&", "|" };
        public readonly static string[] OperatorsValueBool = new[] { ">", "<", "==", "!=" };
        public readonly static string[] OperatorsValue = new[] { "+", "-", "^", "%" };

        public static SpawnSuggestion ParseSuggestionSpawn(string input)
        {
            var suggestion = new SpawnSuggestion
            {
                Names = new List<string>()
            };

            bool parsed = false;
            // `|=` is not short-circuiting, so every parser runs; each writes only when its own
            // prefix matches, and the prefixes do not overlap.
            parsed |= ParseSuggestionIList(input, suggestion);
            parsed |= ParseSuggestionITag(input, suggestion);
            parsed |= ParseSuggestionIAny(input, suggestion);

            // With no prefix matched, the whole input, "@random…" included, becomes the single
            // name.
            if (!parsed)
            {
                ParseSuggestionSimple(input, suggestion);
            }

            // Init runs only after every field is filled, so the suggestion sees its final state.
            suggestion.Init();
            return suggestion;
        }

        /// <summary>
        /// Squads have no tag or random form, so "#x" here becomes the literal name "#x".
        /// </summary>
        public static SquadSuggestion ParseSuggestionSquad(string input)
        {
            var suggestion = new SquadSuggestion
            {
                Names = new List<string>()
            };

            bool parsed = false;
            parsed |= ParseSuggestionIList(input, suggestion);
            parsed |= ParseSuggestionIAny(input, suggestion);

            if (!parsed)
            {
                ParseSuggestionSimple(input, suggestion);
            }

            suggestion.Init();
            return suggestion;
        }

        public static StationSuggestion ParseSuggestionStation(string input)
        {
            var suggestion = new StationSuggestion
            {
                Names = new List<string>()
            };

            bool parsed = false;
            parsed |= ParseSuggestionIList(input, suggestion);
            parsed |= ParseSuggestionITag(input, suggestion);
            parsed |= ParseSuggestionIAny(input, suggestion);
            parsed |= ParseSuggestionIRandom(input, suggestion);
            parsed |= ParseSuggestionClosest(input, suggestion);

            if (!parsed)
            {
                ParseSuggestionSimple(input, suggestion);
            }

            suggestion.Init();
            return suggestion;
        }

        public static UnitSuggestion ParseSuggestionUnit(string input)
        {
            var suggestion = new UnitSuggestion
            {
                Names = new List<string>()
            };

            bool parsed = false;
            parsed |= ParseSuggestionIList(input, suggestion);
            parsed |= ParseSuggestionITag(input, suggestion);
            parsed |= ParseSuggestionIAny(input, suggestion);
            parsed |= ParseSuggestionIRandom(input, suggestion);

            if (!parsed)
            {
                ParseSuggestionSimple(input, suggestion);
            }

            suggestion.Init();
            return suggestion;
        }

        /// <summary>
        /// Factions are parsed to the Faction enum, so every name must be a valid enum name
        /// (case-insensitive), or ParseEnumFaction throws.
        /// </summary>
        public static FactionSuggestion ParseSuggestionFaction(string input)
        {
            var suggestion = new FactionSuggestion
            {
                Factions = new List<Faction>()
            };

            if (input.StartsWith("["))
            {
                suggestion.Factions = ParseList(input).Select(x => ParseEnumFaction(x)).ToList();
            }
            else if (input.StartsWith(PrefixPlayer))
            {
                // Uses the faction of the player returned by MapCore.Map.GetHumanPlayer() at parse
                // time, so the map must already be loaded.
                suggestion.Factions = new List<Faction> { MapCore.Map.GetHumanPlayer().Faction };
            }
            else if (input.StartsWith(PrefixHuman))
            {
                // "@human" sets only Playable and leaves Factions empty.
                suggestion.Playable = true;
            }
            else if (input.StartsWith(PrefixAll))
            {
                suggestion.Any = true;

                // Plain "@any" leaves Factions empty; "@any[a*b]" also parses a and b as factions.
                if (input.Length != PrefixAll.Length)
                {
                    var value = Cut(PrefixAll, input);
                    var values = ParseList(value);
                    suggestion.Factions = values.Select(x => ParseEnumFaction(x)).ToList();
                }
            }
            else
            {
                suggestion.Factions = new List<Faction> { ParseEnumFaction(input) };
            }

            suggestion.Init();
            return suggestion;
        }

        public static SquadBehaviourSuggestion ParseSuggestionSquadBehaviour(string input)
        {
            var suggestion = new SquadBehaviourSuggestion
            {
                Behaviours = new List<SquadBehaviourSuggestion.SquadBehaviourDefinition>()
            };

            if (input.StartsWith(PrefixAll))
            {
                suggestion.Any = true;

                if (input.Length != PrefixAll.Length)
                {
                    var value = Cut(PrefixAll, input);
                    var values = ParseList(value);
                    suggestion.Behaviours = values.Select(x => ParseSquadBehaviour(x)).ToList();
                }
            }
            else
            {
                suggestion.Behaviours = new List<SquadBehaviourSuggestion.SquadBehaviourDefinition> { ParseSquadBehaviour(input) };
            }

            suggestion.Init();
            return suggestion;
        }

        /// <summary>
        /// Replaces the list built by the caller with a one-item list holding the raw input.
        /// </summary>
        private static void ParseSuggestionSimple(string input, IListSuggestion suggestion)
        {
            suggestion.Names = new List<string> { input };
        }

        private static bool ParseSuggestionClosest(string input, StationSuggestion suggestion)
        {
            if (!input.StartsWith(PrefixClosest))
            {
                return false;
            }

            var value = Cut(PrefixClosest, input);
            var values = ParseList(value);

            suggestion.Closest = true;
            suggestion.FactionFrom = ParseEnumFaction(values[0]);
            suggestion.FactionTo = ParseEnumFaction(values[1]);

            return true;
        }

        /// <summary>
        /// A leading '[' means the whole input is a "[a*b*c]" list of literal names.
        /// </summary>
        private static bool ParseSuggestionIList(string input, IListSuggestion suggestion)
        {
            if (input.StartsWith("["))
            {
                suggestion.Names = ParseList(input);
                return true;
            }

            return false;
        }

        private static bool ParseSuggestionIAny(string input, IAnySuggestion suggestion)
        {
            if (!input.StartsWith(PrefixAll))
            {
                return false;
            }

            suggestion.Any = true;

            if (input.Length != PrefixAll.Length)
            {
                var value = Cut(PrefixAll, input);
                suggestion.Names = ParseList(value);
            }

            return true;
        }

        /// <summary>
        /// Example: "#guards" sets Tag to "guards"; Names stays as the caller built it.
        /// </summary>
        private static bool ParseSuggestionITag(string input, ITagSuggestion suggestion)
        {
            if (!input.StartsWith(PrefixTag))
            {
                return false;
            }

            var tag = input.Substring(1, input.Length - 1);
            suggestion.Tag = tag;

            return true;
        }

        private static bool ParseSuggestionIRandom(string input, IRandomSuggestion suggestion)
        {
            if (!input.StartsWith(PrefixRandom))
            {
                return false;
            }

            var value = Cut(PrefixRandom, input);
            var values = ParseList(value);

            // Convert.ToInt32 throws FormatException when the first item is not a number.
            suggestion.RandomCount = Convert.ToInt32(values[0]);
            suggestion.Names = values.Skip(1).ToList();

            return true;
        }

        /// <summary>
        /// Resolves "[a*b]" or a single name to MapPoint objects by exact, case-sensitive SysName
        /// match against MapCore.Map.MapPoints.
        /// </summary>
        public static List<MapPoint> ParseMapPoints(string input)
        {
            List<MapPoint> points = new List<MapPoint>();

            if (input.StartsWith("["))
            {
                // Drops the first and last characters, assumed to be the brackets, before
                // splitting on '*'.
                input = input.Substring(1, input.Length - 2);
                var names = input.Split(SeparatorList);

                foreach (var name in names)
                {
                    // Unknown names are skipped silently, and a duplicated SysName yields only its
                    // first map point.
                    var point = MapCore.Map.MapPoints.FirstOrDefault(x => x.SysName == name);

                    if (point != null)
                    {
                        points.Add(point);
                    }
                }
            }
            else
            {
                var point = MapCore.Map.MapPoints.FirstOrDefault(x => x.SysName == input);

                if (point != null)
                {
                    points.Add(point);
                }
            }

            return points;
        }

        /// <summary>
        /// "Behaviour" gives only the enum value; "Behaviour:target" also sets Target to the text
        /// after the colon.
        /// </summary>
        public static SquadBehaviourSuggestion.SquadBehaviourDefinition ParseSquadBehaviour(string input)
        {
            var squadBehaviourDefinition = new SquadBehaviourSuggestion.SquadBehaviourDefinition();

            if (input.Contains(SeparatorConcrete[0]))
            {
                // Empty parts are dropped, and only the first two segments are used, so in "a:b:c"
                // the target is "b".
                var values = input.Split(SeparatorConcrete, StringSplitOptions.RemoveEmptyEntries);

                squadBehaviourDefinition.Behaviour = ParseEnumSquadBehaviour(values[0]);
                squadBehaviourDefinition.Target = values[1];
            }
            else
            {
                squadBehaviourDefinition.Behaviour = ParseEnumSquadBehaviour(input);
            }

            return squadBehaviourDefinition;
        }

        /// <summary>
        /// The caller must pass the list with its wrapping characters still on, since the first and
        /// last characters are always removed: "[a**b]" yields [a, b].
        /// </summary>
        public static List<string> ParseList(string processedInput)
        {
            var value = processedInput.Substring(1, processedInput.Length - 2);
            return value.Split(SeparatorList, StringSplitOptions.RemoveEmptyEntries).Where(x => !System.String.IsNullOrEmpty(x)).ToList();
        }

        /// <summary>
        /// Builds the condition tree by recursive splitting: leading '!', then an outer "&amp;" or
        /// "|", then an outer comparison, then a named function.
        /// </summary>
        public static GlobalCondition ParseCondition(string source)
        {
            // Negates everything after the '!', so "!a&b" means !(a&b), not (!a)&b.
            if (source.StartsWith(OperatorInverseCondition))
            {
                var remains = Cut(OperatorInverseCondition, source);
                return new ParsedInverseCondition
                {
                    Condition = ParseCondition(remains)
                };
            }

            // Removes one pair of brackets only when they wrap the whole string, so "[a&b]" opens
            // up but "[a]&[b]" stays as it is.
            if (IsBracketed(source))
            {
                source = source.Substring(1, source.Length - 2);
            }

            string separator = string.Empty;
            // "&" is tried before "|", so "a|b&c" splits at "&" into (a|b) and c; the split is at
            // the first outer occurrence, making "a&b&c" into a and (b&c).
            int indexSearch = SearchForOuterOperand(source, OperatorsCondition, out separator);

            if (indexSearch != -1)
            {
                ParsedBinaryCondition condition = new ParsedBinaryCondition();

                string first = source.Substring(0, indexSearch);
                string second = source.Substring(indexSearch + separator.Length);

                condition.Left = ParseCondition(first);
                condition.Right = ParseCondition(second);
                condition.Operator = separator;

                return condition;
            }

            // A second unwrap handles doubled brackets such as "[[x>1]]", where the first pass
            // leaves "[x>1]".
            if (IsBracketed(source))
            {
                source = source.Substring(1, source.Length - 2);
            }

            string separator2 = string.Empty;
            // Comparison sides are value expressions, not conditions: "x>3" becomes a
            // ParsedBinaryBoolValueCondition over ParseValue("x") and ParseValue("3").
            int indexSearch2 = SearchForOuterOperand(source, OperatorsValueBool, out separator2);

            if (indexSearch2 != -1)
            {
                ParsedBinaryBoolValueCondition condition = new ParsedBinaryBoolValueCondition();

                string first = source.Substring(0, indexSearch2);
                string second = source.Substring(indexSearch2 + separator2.Length);

                condition.Left = ParseValue(first);
                condition.Right = ParseValue(second);
                condition.Operator = separator2;

                return condition;
            }

            // No operator at top level, so the text must be "none", a '!' form, or one named
            // function.
            return ParseSingleCondition(source);
        }

        /// <summary>
        /// Builds the value tree: strips an outer {…}, splits at the chosen operator outside square
        /// brackets, and otherwise reads a single value.
        /// </summary>
        public static GlobalValue ParseValue(string source)
        {
            if (IsBracketed(source, '{', '}'))
            {
                source = source.Substring(1, source.Length - 2);
            }

            string separator = string.Empty;
            int indexSearch = SearchForOuterOperand(source, OperatorsValue, out separator);

            //the last outer one of that operator, so that a-b-c is (a-b)-c
            int following;
            // Moves to the last outer occurrence of the chosen operator: "5-2-1" first finds '-'
            // at 1, then one at 3 in the rest, so it splits into "5-2" and "1", giving (5-2)-1 =
            // 2.
            while (indexSearch != -1 && (following = SearchForOuterOperand(source.Substring(indexSearch + 1), new[] { separator }, out _)) != -1)
            {
                indexSearch += following + 1;
            }

            if (indexSearch != -1)
            {
                ParsedBinaryValue value = new ParsedBinaryValue();

                // A leading operator leaves an empty left part, which ParseSingleValue reads as 0,
                // so "-5" is parsed as 0-5.
                string first = source.Substring(0, indexSearch);
                string second = source.Substring(indexSearch + separator.Length);

                value.Left = ParseValue(first);
                value.Right = ParseValue(second);
                value.Operator = separator;

                return value;
            }

            return ParseSingleValue(source);
        }

        /// <summary>
        /// Handles one function call such as "_Quest[args]"; the text between the brackets goes
        /// unparsed to the condition's PushSource.
        /// </summary>
        private static GlobalCondition ParseSingleCondition(string source)
        {
            // The "none" literal gives no condition, so callers must accept null.
            if (source.Equals(None)) return null;

            // Here '!' negates only the single function that follows it.
            if (source.StartsWith(OperatorInverseCondition))
            {
                var remains = Cut(OperatorInverseCondition, source);
                return new ParsedInverseCondition
                {
                    Condition = ParseSingleCondition(remains)
                };
            }

            if (IsBracketed(source))
            {
                source = source.Substring(1, source.Length - 2);
            }

            // Names match case-insensitively by prefix, and CutFunction drops the name plus the
            // first and last characters of what remains.
            if (source.StartsWith("_IsPlayer", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<IsPlayerCondition>("_IsPlayer", source);
            }

            if (source.StartsWith("_PersistanceSquad", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<SquadPersistanceCondition>("_PersistanceSquad", source);
            }

            if (source.StartsWith("_PersistanceUnit", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<UnitPersistanceCondition>("_PersistanceUnit", source);
            }

            if (source.StartsWith("_OwnStation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<OwnStationCondition>("_OwnStation", source);
            }

            if (source.StartsWith("_Quest", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<QuestCondition>("_Quest", source);
            }

            if (source.StartsWith("_Building", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<BuildingCondition>("_Building", source);
            }

            if (source.StartsWith("_Hunger", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<HungerCondition>("_Hunger", source);
            }

            if (source.StartsWith("_Spawn", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<SpawnCondition>("_Spawn", source);
            }

            // "_UnitPersistance" and "_PersistanceUnit" build the same condition class.
            if (source.StartsWith("_UnitPersistance", StringComparison.OrdinalIgnoreCase))
            {
                return ParseConditionFunction<UnitPersistanceCondition>("_UnitPersistance", source);
            }

            // An empty string, for example from "[]" after unwrapping, yields no condition instead
            // of an error.
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // Any other text is rejected, so a typo in a function name fails when the file loads,
            // not when the condition is checked.
            throw new Exception("Unknown condition name for function: " + source);
        }

        private static GlobalValue ParseSingleValue(string source)
        {
            // Unlike IsBracketed, this checks only the first and last characters, not that the
            // braces match each other.
            if (source.StartsWith("{") && source.EndsWith("}"))
            {
                source = source.Substring(1, source.Length - 2);
            }

            if (source.StartsWith("_Reputation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<ReputationValue>("_Reputation", source);
            }

            // "_BulletsIncome" must be tested before "_Bullets", because StartsWith("_Bullets")
            // also matches it; "_FoodIncome" and "_Food" follow the same rule.
            if (source.StartsWith("_BulletsIncome", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<BulletsIncomeValue>("_BulletsIncome", source);
            }

            if (source.StartsWith("_Bullets", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<BulletsValue>("_Bullets", source);
            }

            if (source.StartsWith("_FoodIncome", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<FoodIncomeValue>("_FoodIncome", source);
            }

            if (source.StartsWith("_Food", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<FoodValue>("_Food", source);
            }

            if (source.StartsWith("_StationsCount", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<StationsCountValue>("_StationsCount", source);
            }

            if (source.StartsWith("_SquadsCount", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<SquadsCountValue>("_SquadsCount", source);
            }

            if (source.StartsWith("_UnitsCount", StringComparison.OrdinalIgnoreCase))
            {
                return ParseValueFunction<UnitsCountValue>("_UnitsCount", source);
            }

            // "reputation:Name" becomes the integer value of that FactionRelation member, so it
            // can be compared with the result of _Reputation.
            if (source.StartsWith(PrefixReputation))
            {
                var remains = Cut(PrefixReputation, source);
                var relation = ParseEnumFactionRelation(remains);

                return new SimpleValue
                {
                    ConcreteValue = (int)relation
                };
            }

            // "global:key" and "local:key" become ContextValue lookups; only the Global flag tells
            // the two apart.
            if (source.StartsWith(PrefixGlobal))
            {
                var remains = Cut(PrefixGlobal, source);

                return new ContextValue
                {
                    Global = true,
                    Key = remains
                };
            }

            if (source.StartsWith(PrefixLocal))
            {
                var remains = Cut(PrefixLocal, source);

                return new ContextValue
                {
                    Global = false,
                    Key = remains
                };
            }

            // The text after "purchase:" goes to PurchaseCheckerValue as its source.
            if (source.StartsWith(PrefixPurchase))
            {
                var remains = Cut(PrefixPurchase, source);
                var value = new PurchaseCheckerValue();
                value.PushSource(remains);

                return value;
            }

            // Empty text counts as 0, which is what lets a leading '-' act as negation.
            if (string.IsNullOrEmpty(source))
            {
                return new SimpleValue
                {
                    ConcreteValue = 0
                };
            }

            // Any other text must be a decimal integer; Convert.ToInt32 throws FormatException
            // otherwise and OverflowException outside the Int32 range.
            return new SimpleValue
            {
                ConcreteValue = Convert.ToInt32(source)
            };
        }

        /// <summary>
        /// Null or empty text gives an empty list; otherwise the text is split on every '&amp;' and
        /// each part is parsed in order.
        /// </summary>
        public static List<GlobalAction> ParseGlobalActions(string source)
        {
            List<GlobalAction> actions = new List<GlobalAction>();

            if (String.IsNullOrEmpty(source))
            {
                return actions;
            }

            // The split ignores brackets, so an action's own argument text cannot contain '&'.
            var actionsSources = source.Split(SeparatorActions, StringSplitOptions.RemoveEmptyEntries);
            actions = actionsSources.Select(x => ParseSingleAction(x)).ToList();
            return actions;
        }

        private static GlobalAction ParseSingleAction(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // A "none" part adds a null entry to the list, not nothing.
            if (source.Equals(None)) return null;

            if (source.StartsWith("_SetVariable", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<SetVariableAction>("_SetVariable", source);
            }

            if (source.StartsWith("_ChangeVariable", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<ChangeVariableAction>("_ChangeVariable", source);
            }

            if (source.StartsWith("_SetReputation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<SetReputationAction>("_SetReputation", source);
            }

            if (source.StartsWith("_ChangeReputation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<ChangeReputationAction>("_ChangeReputation", source);
            }

            if (source.StartsWith("_AddUnit", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddUnitAction>("_AddUnit", source);
            }

            if (source.StartsWith("_KillUnit", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<KillUnitAction>("_KillUnit", source);
            }

            if (source.StartsWith("_AddStation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddStationAction>("_AddStation", source);
            }

            if (source.StartsWith("_AddExp", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddExpAction>("_AddExp", source);
            }

            if (source.StartsWith("_ChangeBullets", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<ChangeBulletsAction>("_ChangeBullets", source);
            }

            if (source.StartsWith("_ChangeFood", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<ChangeFoodAction>("_ChangeFood", source);
            }

            if (source.StartsWith("_OpenSpawn", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<OpenSpawnAction>("_OpenSpawn", source);
            }

            if (source.StartsWith("_CloseSpawn", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<CloseSpawnAction>("_CloseSpawn", source);
            }

            if (source.StartsWith("_KillSquad", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<KillSquadAction>("_KillSquad", source);
            }

            if (source.StartsWith("_AddFactionSquad", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddSquadOfFactionAction>("_AddFactionSquad", source);
            }

            if (source.StartsWith("_AddSquad", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddSquadAction>("_AddSquad", source);
            }

            if (source.StartsWith("_AddHiddenSquad", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddSquadAtHiddenPointAction>("_AddHiddenSquad", source);
            }

            if (source.StartsWith("_ShowNews", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<ShowNews>("_ShowNews", source);
            }

            if (source.StartsWith("_UnBlockStation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<UnBlockStation>("_UnBlockStation", source);
            }

            if (source.StartsWith("_BlockStation", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<BlockStation>("_BlockStation", source);
            }

            if (source.StartsWith("_StartSideQuest", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<StartSideQuest>("_StartSideQuest", source);
            }

            if (source.StartsWith("_AddBuilding", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddBuildingAction>("_AddBuilding", source);
            }

            if (source.StartsWith("_PlayerLose", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<PlayerLose>("_PlayerLose", source);
            }

            if (source.StartsWith("_PlayerWin", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<PlayerWin>("_PlayerWin", source);
            }

            if (source.StartsWith("_AddSign", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<AddSign>("_AddSign", source);
            }

            if (source.StartsWith("_CloseSign", StringComparison.OrdinalIgnoreCase))
            {
                return ParseAction<CloseSign>("_CloseSign", source);
            }

            // Unknown action names throw, so the whole list fails to parse.
            throw new Exception("Unknown Action: " + source);
        }

        /// <summary>
        /// Splits on '?' and parses each trigger in order; a part with no '&gt;' adds a null entry.
        /// </summary>
        public static List<GlobalTrigger> ParseTriggers(string source)
        {
            var triggerSources = source.Split(SeparatorManyTriggers, StringSplitOptions.RemoveEmptyEntries);
            List<GlobalTrigger> triggers = new List<GlobalTrigger>();

            foreach (var triggerSource in triggerSources)
            {
                var trigger = ParseTrigger(triggerSource);
                triggers.Add(trigger);
            }

            return triggers;
        }

        /// <summary>
        /// A trigger has the form "_Name[args]&gt;rest"; without a '&gt;' it yields null before any
        /// name check.
        /// </summary>
        private static GlobalTrigger ParseTrigger(string source)
        {
            var index = source.IndexOf(SeparatorTrigger[0]);

            if (index == -1)
            {
                return null;
            }

            if (source.StartsWith("_TurnTrigger", StringComparison.OrdinalIgnoreCase))
            {
                return ParseTrigger<TurnTrigger>("_TurnTrigger", source);
            }

            if (source.StartsWith("_KillUnitTrigger", StringComparison.OrdinalIgnoreCase))
            {
                return ParseTrigger<KillUnitTrigger>("_KillUnitTrigger", source);
            }

            if (source.StartsWith("_CaptureStationTrigger", StringComparison.OrdinalIgnoreCase))
            {
                return ParseTrigger<CaptureStationTrigger>("_CaptureStationTrigger", source);
            }

            // A '>' is present but the name is unknown.
            throw new Exception("Unknown trigger: " + source);
        }

        /// <summary>
        /// Parses case-insensitively by member name; Enum.Parse throws ArgumentException for
        /// unknown names and also accepts numeric strings.
        /// </summary>
        public static SettleStatus ParseEnumSettleStatus(string source)
        {
            return (SettleStatus)Enum.Parse(typeof(SettleStatus), source, true);
        }

        public static ConnectionType ParseEnumConnectionType(string source)
        {
            return (ConnectionType)Enum.Parse(typeof(ConnectionType), source, true);
        }

        public static Faction ParseEnumFaction(string source)
        {
            return (Faction)Enum.Parse(typeof(Faction), source, true);
        }

        public static FactionRelation ParseEnumFactionRelation(string source)
        {
            return (FactionRelation)Enum.Parse(typeof(FactionRelation), source, true);
        }

        public static SquadBehaviour ParseEnumSquadBehaviour(string source)
        {
            return (SquadBehaviour)Enum.Parse(typeof(SquadBehaviour), source, true);
        }

        public static QuestState ParseEnumQuestState(string source)
        {
            return (QuestState)Enum.Parse(typeof(QuestState), source, true);
        }

        public static StationBlockData.BlockType ParseEnumBlockType(string source)
        {
            return (StationBlockData.BlockType)Enum.Parse(typeof(StationBlockData.BlockType), source, true);
        }

        /// <summary>
        /// Returns the index of the first occurrence, outside square brackets, of the first
        /// separator (in the given order) that has one, or -1. Only '[' and ']' are counted; braces
        /// do not shield an operator.
        /// </summary>
        private static int SearchForOuterOperand(string source, IEnumerable<string> separators, out string foundSeparator)
        {
            foundSeparator = string.Empty;

            foreach (var separator in separators)
            {
                var searchFrom = 0;
                var indexSearch = source.Substring(searchFrom).IndexOf(separator, StringComparison.OrdinalIgnoreCase);

                if (indexSearch == -1)
                {
                    continue;
                }

                for (; indexSearch != -1;)
                {
                    // Brackets are counted from the start of the string up to the candidate, so
                    // equal counts mean the candidate is outside every bracket: in "_Quest[a&b]&c"
                    // the '&' at 8 has one open and no close, while the '&' at 11 is balanced and
                    // is returned.
                    var openBrackets = source.Substring(0, indexSearch).Count(x => x == '[');
                    var closeBrackets = source.Substring(0, indexSearch).Count(x => x == ']');

                    if (openBrackets == closeBrackets)
                    {
                        foundSeparator = separator;
                        return indexSearch;
                    }

                    // Restarts one character past the rejected match to find its next occurrence
                    // of the same separator.
                    searchFrom = indexSearch + 1;
                    indexSearch = source.IndexOf(separator, searchFrom, StringComparison.OrdinalIgnoreCase);
                }
            }

            return -1;
        }

        /// <summary>
        /// Removes the prefix and then the first and last characters of the rest: "_Quest[a*b]"
        /// gives "a*b".
        /// </summary>
        private static string CutFunction(string prefix, string source)
        {
            var remains = Cut(prefix, source);
            var value = remains.Substring(1, remains.Length - 2);
            return value;
        }

        /// <summary>
        /// True only when the opening character at the start and the closing one at the end match
        /// each other: "[a]&amp;[b]" drops to depth 0 at index 2 and so returns false.
        /// </summary>
        private static bool IsBracketed(string source, char open = '[', char close = ']')
        {
            if (!source.StartsWith(open) || !source.EndsWith(close))
            {
                return false;
            }

            // The scan stops before the last character, so only an early close can return false.
            for (int i = 1, depth = 1; i < source.Length - 1; i++)
            {
                depth += source[i] == open ? 1 : source[i] == close ? -1 : 0;

                if (depth == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes prefix.Length characters without checking that source starts with prefix;
        /// callers test StartsWith first.
        /// </summary>
        public static string Cut(string prefix, string source)
        {
            return source.Substring(prefix.Length);
        }

        /// <summary>
        /// The condition, value and action helpers share one pattern: create T, then give it the
        /// bracket contents through PushSource.
        /// </summary>
        private static T ParseConditionFunction<T>(string prefix, string source) where T : GlobalCondition, new()
        {
            var condition = new T();
            var value = CutFunction(prefix, source);

            condition.PushSource(value);
            return condition;
        }

        private static T ParseValueFunction<T>(string prefix, string source) where T : GlobalValue, new()
        {
            var value = new T();
            var inner = CutFunction(prefix, source);

            value.PushSource(inner);
            return value;
        }

        private static T ParseAction<T>(string prefix, string source) where T : GlobalAction, new()
        {
            var action = new T();
            var value = CutFunction(prefix, source);

            action.PushSource(value);
            return action;
        }

        private static T ParseTrigger<T>(string prefix, string source) where T : GlobalTrigger, new()
        {
            var trigger = new T();
            // Only the first two parts of the '>' split are used: the head's bracket contents and
            // the text after the first '>', so "_TurnTrigger[x]>y" calls PushSource("x", "y").
            var couple = source.Split(SeparatorTrigger, StringSplitOptions.None);

            var left = CutFunction(prefix, couple[0]);
            trigger.PushSource(left, couple[1]);

            return trigger;
        }
    }
}
