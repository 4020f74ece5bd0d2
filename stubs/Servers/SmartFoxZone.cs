// Stand-in for the game's SmartFox zone server: the state kept per account and the code of each extension
// command. A command's reply starts as its entry in sfs_replies.json; the code below fills what the client
// cannot do without from the request and the account (ids, amounts, names, totals) and answers the error
// results the request calls for. Prices and gains are entry fields of the reply file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Servers
{
    public sealed class SfsSkill
    {
        public string Id;
        public byte Lv;
        public long Exp;
    }

    public sealed class SfsAvatar
    {
        public long Lid;
        public string Id;
        public long Created;
    }

    /// <summary>What the zone server keeps of one account.</summary>
    public sealed class SfsAccount
    {
        public string Name;
        public int UserNum;
        public long FriendCode;
        public short Level;
        public string CharName = string.Empty;
        public short Bone;
        public long Exp;
        public int Rank;
        public int Score;
        public long Silver;
        public int Point;
        public int Bonus;
        public short Energy;
        public short EnergyMax;
        public byte TimeChests;
        public short FanCount;
        public byte FanGet;
        public bool Renamed;
        public long Recommender;
        public int PvpWins;
        public int PvpLoses;
        public int PvfRefresh;
        public int PvfRewardBought;
        public int PvfRewards;
        /// <summary>When the current global PvF list was made (ms since 1970), 0 before the first.</summary>
        public long PvfListStart;
        public HashSet<int> PvfChallenged = new HashSet<int>();
        /// <summary>The rank the account entered in the ranked competition (0: not entered).</summary>
        public int ChallengeRank;
        /// <summary>Its ranked games: wins, losses, best and current win streak.</summary>
        public int RankWins, RankLoses, RankBestStreak, RankStreak;
        /// <summary>The rank before a change the player has not seen yet (0: none).</summary>
        public int PreviousRank;
        public bool RankRewardWaiting;
        public bool DailyPayTaken;
        public byte SkillSet;
        public List<SfsSkill> Skills = new List<SfsSkill>();
        public List<string[]> SkillSets = new List<string[]>();
        public List<SfsAvatar> Avatars = new List<SfsAvatar>();
        public long[] EquippedAvatars = new long[0];
        public List<ISFSObject> Mails = new List<ISFSObject>();
        public Dictionary<int, byte> Buddies = new Dictionary<int, byte>();
        public List<int> PvfLogs = new List<int>();
        public HashSet<string> RewardsTaken = new HashSet<string>();
        public Dictionary<int, int> AchieveProgress = new Dictionary<int, int>();
        public Dictionary<int, int> DailyProgress = new Dictionary<int, int>();
        public Dictionary<string, int> Bought = new Dictionary<string, int>();
        /// <summary>The best stars per map stage and enemy.</summary>
        public Dictionary<int, Dictionary<int, short>> Stages = new Dictionary<int, Dictionary<int, short>>();
        /// <summary>The stage fight started (stage id, enemy id) and not yet verified, or null.</summary>
        public int[] Battle;
    }

    /// <summary>An achievement or daily quest as the server knows it (the reply file's "missions").</summary>
    public sealed class SfsMission
    {
        public string Id;
        public bool Daily;
        public int Theme;
        public int Demand;
        public JsonElement Present;
    }

    public sealed partial class SmartFoxServer
    {
        private readonly Dictionary<string, SfsAccount> accounts = new Dictionary<string, SfsAccount>();
        private readonly Dictionary<string, Action<Call>> commands = new Dictionary<string, Action<Call>>();
        private readonly List<SfsMission> missions = new List<SfsMission>();
        private int nextUserNum;
        private long nextLid = 900000;

        private sealed class Call
        {
            public SfsAccount Account;
            public ISFSObject Params;
            public JsonElement Entry;
            public int R;
            public ISFSObject D;
        }

        /// <summary>The account's state, or null before its first login.</summary>
        public SfsAccount Account(string name)
        {
            lock (state)
            {
                SfsAccount a;
                return accounts.TryGetValue(name, out a) ? a : null;
            }
        }

        /// <summary>Makes (or remakes) an account from the reply file's "player"; without a role it has level 0 and no name.</summary>
        public SfsAccount CreateAccount(string name, bool withRole)
        {
            lock (state)
            {
                JsonElement p = data.Root.GetProperty("player");
                SfsAccount a = new SfsAccount { Name = name, UserNum = nextUserNum++ };
                a.FriendCode = 880000000000L + a.UserNum;
                a.Level = withRole ? (short)data.Num(p, "level") : (short)0;
                a.CharName = withRole ? data.Text(p, "name") : string.Empty;
                a.Bone = (short)data.Num(p, "bone");
                a.Exp = withRole ? data.Num(p, "exp") : 0;
                a.Rank = data.Num(p, "rank");
                a.Score = data.Num(p, "score");
                a.Silver = data.Num(p, "silver");
                a.Point = data.Num(p, "point");
                a.Bonus = data.Num(p, "bonus");
                a.Energy = (short)data.Num(p, "energy");
                a.EnergyMax = (short)data.Num(p, "energy_max");
                a.TimeChests = (byte)data.Num(p, "time_chests");
                a.FanCount = (short)data.Num(p, "fan_count");
                a.FanGet = (byte)data.Num(p, "fan_get");
                foreach (JsonElement s in p.GetProperty("skills").EnumerateArray())
                    a.Skills.Add(new SfsSkill { Id = data.Text(s, "id"), Lv = (byte)data.Num(s, "lv"), Exp = data.Num(s, "exp") });
                foreach (JsonElement set in p.GetProperty("skill_sets").EnumerateArray())
                    a.SkillSets.Add(set.EnumerateArray().Select(data.Str).ToArray());
                foreach (JsonElement v in p.GetProperty("avatars").EnumerateArray())
                    a.Avatars.Add(new SfsAvatar { Lid = data.Long(v.GetProperty("lid")), Id = data.Text(v, "id"), Created = SfsData.Time("$now-7d") });
                a.EquippedAvatars = p.GetProperty("equipped_avatars").EnumerateArray().Select(data.Long).ToArray();
                foreach (JsonProperty stage in data.Entries(p.GetProperty("stages")))
                    a.Stages[int.Parse(data.Id(stage.Name))] = data.Entries(stage.Value).ToDictionary(e => int.Parse(data.Id(e.Name)), e => (short)data.Int(e.Value));
                foreach (JsonElement m in data.Root.GetProperty("mails").EnumerateArray()) a.Mails.Add(data.Obj(m));
                foreach (JsonElement o in data.Root.GetProperty("players").EnumerateArray())
                {
                    a.Buddies[data.Num(o, "u")] = (byte)data.Num(o, "buddy");
                    if (o.GetProperty("pvf").GetArrayLength() > 0 && data.Int(o.GetProperty("pvf")[0]) + data.Int(o.GetProperty("pvf")[1]) > 0)
                    {
                        a.PvfLogs.Add(data.Num(o, "u"));
                        a.PvfChallenged.Add(data.Num(o, "u"));
                    }
                }
                JsonElement ms = data.Root.GetProperty("missions");
                foreach (JsonProperty t in data.Entries(ms.GetProperty("achievement_progress"))) a.AchieveProgress[int.Parse(t.Name)] = data.Int(t.Value);
                foreach (JsonProperty t in data.Entries(ms.GetProperty("daily_progress"))) a.DailyProgress[int.Parse(t.Name)] = data.Int(t.Value);
                foreach (JsonElement id in ms.GetProperty("claimed").EnumerateArray()) a.RewardsTaken.Add(data.Str(id));
                if (!withRole) a.AchieveProgress.Remove(NoviceMission().Theme);
                accounts[name] = a;
                return a;
            }
        }

        private SfsAccount AccountFor(string name)
        {
            SfsAccount a;
            return accounts.TryGetValue(name, out a) ? a : CreateAccount(name, NewAccountsHaveRole);
        }

        private void InitZone()
        {
            nextUserNum = data.Num(data.Root.GetProperty("player"), "user_num");
            CompetitionStage = data.Num(data.Root.GetProperty("commands").GetProperty("guic2z").GetProperty("d").GetProperty("o:obj"), "s:int");
            SfsData.Shift = TimeSpan.Zero;
            foreach (string kind in new[] { "achievements", "daily" })
                foreach (JsonProperty m in data.Entries(data.Root.GetProperty("missions").GetProperty(kind)))
                    missions.Add(new SfsMission { Id = data.Id(m.Name), Daily = kind == "daily", Theme = data.Num(m.Value, "theme"), Demand = data.Num(m.Value, "demand"), Present = m.Value.GetProperty("present") });

            // User
            commands["guic2z"] = UserInfo;
            commands["crc2z"] = CreateRole;
            commands["otcc2z"] = c =>
            {
                if (c.Account.TimeChests == 0) { Fail(c, "TIME_CHEST_NOT_ENOUGH"); return; }
                c.Account.TimeChests--;
                c.D.PutSFSObject("cd", Chest(c.Account, data.Text(c.Entry, "chest")));
            };
            commands["ofc2z"] = c =>
            {
                if (c.Params.GetByte("c") >= c.D.GetUtfStringArray("c").Length) { Fail(c, "SELECT_CHEST_IDX_ERR"); return; }
                if (c.Account.FanCount <= 0) { Fail(c, "FAN_NOT_ENOUGH"); return; }
                c.Account.FanCount = 0;
                c.Account.FanGet++;
                c.D.PutSFSObject("cd", Chest(c.Account, c.D.GetUtfStringArray("c")[c.Params.GetByte("c")]));
            };
            commands["gac2z"] = c =>
            {
                ISFSObject v = SFSObject.NewInstance();
                v.PutSFSArray("a", ReachedMissions(c.Account, false, SfsData.Time("$now")));
                v.PutSFSArray("b", MissionProgress(c.Account.AchieveProgress));
                c.D.PutSFSObject("v", v);
            };
            commands["garc2z"] = c => Reward(c, false, "NOT_COMPLETE_ACHIEVE", "SYSTEM_ERROR");
            commands["cfc2z"] = c =>
            {
                SfsMission novice = NoviceMission();
                if (Reached(c.Account, novice)) { Fail(c, "IS_GOT_ACHIEVE"); return; }
                c.Account.AchieveProgress[novice.Theme] = novice.Demand;
                ISFSObject done = SFSObject.NewInstance();
                done.PutUtfString("i", novice.Id);
                done.PutLong("t", SfsData.Time("$now"));
                done.PutBool("g", c.Account.RewardsTaken.Contains(novice.Id));
                SFSArray list = new SFSArray();
                list.AddSFSObject(done);
                c.D.PutSFSArray("c", list);
            };
            commands["boic2z"] = c =>
            {
                c.D.PutInt("y", c.Params.GetInt("y"));
                c.D.PutUtfString("i", c.Params.GetUtfString("i"));
            };
            commands["ccnc2z"] = c =>
            {
                string name = Text(c.Params, "n");
                if (name.Trim().Length == 0) { Fail(c, "NAME_IS_EMPTY"); return; }
                if (c.Account.Renamed) { Fail(c, "NAME_IS_ALREADY_CHANGED"); return; }
                if (NameTaken(name, c.Account)) { Fail(c, "NAME_DUPLICATE"); return; }
                c.Account.CharName = name;
                c.Account.Renamed = true;
            };

            // Stage
            commands["gusc2z"] = c =>
            {
                SFSArray stages = new SFSArray();
                foreach (KeyValuePair<int, Dictionary<int, short>> stage in c.Account.Stages)
                {
                    SFSArray enemies = new SFSArray();
                    foreach (KeyValuePair<int, short> enemy in stage.Value)
                    {
                        ISFSObject e = SFSObject.NewInstance();
                        e.PutInt("i", enemy.Key);
                        e.PutShort("s", enemy.Value);
                        enemies.AddSFSObject(e);
                    }
                    ISFSObject one = SFSObject.NewInstance();
                    one.PutInt("i", stage.Key);
                    one.PutSFSArray("s", enemies);
                    stages.AddSFSObject(one);
                }
                ISFSObject s = SFSObject.NewInstance();
                s.PutSFSArray("s", stages);
                c.D.PutSFSObject("s", s);
            };
            commands["sbc2z"] = c =>
            {
                SfsAccount a = c.Account;
                int stageId = c.Params.GetInt("s"), enemyId = c.Params.GetInt("e");
                JsonElement? stage = MapStage(stageId), enemy = StageEnemy(stage, enemyId);
                if (stage == null) { Fail(c, "NO_THIS_STAGE"); return; }
                if (enemy == null) { Fail(c, "NO_THIS_ENEMY"); return; }
                if (a.Level < data.Num(stage.Value, "level")) { Fail(c, "LEVEL_TOO_LOW"); return; }
                int sequence = data.Num(stage.Value, "sequence");
                int stars = MapStages().Where(x => data.Num(x.Value, "sequence") < sequence).Sum(x => StarsOf(a, int.Parse(data.Id(x.Name))));
                if (stars < data.Num(stage.Value, "stars")) { Fail(c, "BEFORE_STAR_NOT_ENOUGH"); return; }
                JsonElement needs;
                if (enemy.Value.TryGetProperty("needs", out needs) && data.Entries(needs).Any(n => BestStars(a, int.Parse(data.Id(n.Name))) < data.Int(n.Value)))
                {
                    Fail(c, "ENEMY_NOT_CLEAR");
                    return;
                }
                if (!PayEnergy(c, data.Num(enemy.Value, "cost"))) return;
                a.Battle = new[] { stageId, enemyId };
                c.D.PutShort("e", a.Energy);
            };
            commands["vbc2z"] = c =>
            {
                SfsAccount a = c.Account;
                int stageId = c.Params.GetInt("s"), enemyId = c.Params.GetInt("e");
                if (a.Battle == null || a.Battle[0] != stageId || a.Battle[1] != enemyId) { Fail(c, "BATTLE_DATA_NOT_MATCH"); return; }
                a.Battle = null;
                ISFSObject b = c.Params.GetSFSObject("b");
                if (!b.GetBool("w")) return;
                short st = (short)(1 + c.Entry.GetProperty("star_times").EnumerateArray().Count(limit => b.GetInt("t") <= data.Int(limit)));
                Dictionary<int, short> scores;
                if (!a.Stages.TryGetValue(stageId, out scores)) a.Stages[stageId] = scores = new Dictionary<int, short>();
                short before;
                scores[enemyId] = Math.Max(st, scores.TryGetValue(enemyId, out before) ? before : (short)0);
                c.D.PutShort("st", st);
                a.FanCount += st;
                string skill = data.Text(StageEnemy(MapStage(stageId), enemyId).Value, "skill");
                if (Skill(a, skill) == null)
                {
                    c.D.PutUtfString("nk", skill);
                    c.D.PutInt("ne", (int)AddSkillExp(a, skill, data.Num(c.Entry, "skill_exp")).Exp);
                }
                Won(c);
            };
            commands["spc2z"] = c =>
            {
                if (!PayEnergy(c)) return;
                c.D.PutShort("e", c.Account.Energy);
                c.D.PutSFSObject("d", Detail(Opponent(c.Params.GetInt("t"))));
            };
            commands["vpc2z"] = c =>
            {
                SfsAccount a = c.Account;
                int gain = data.Num(c.Entry, "score_gain");
                if (c.Params.GetSFSObject("b").GetInt("w") != a.UserNum)
                {
                    a.Score = Math.Max(0, a.Score - gain / 2);
                    c.R = Code("PVP_LOSE");
                    c.D = SFSObject.NewInstance();
                    c.D.PutInt("s", a.Score);
                    c.D.PutInt("l", ++a.PvpLoses);
                    c.D.PutShort("c", 0);
                    return;
                }
                a.Score += gain;
                c.D.PutInt("s", a.Score);
                c.D.PutInt("w", ++a.PvpWins);
                Won(c);
            };

            // Skill
            commands["gukc2z"] = c =>
            {
                ISFSObject k = SFSObject.NewInstance();
                SFSArray s = new SFSArray();
                foreach (SfsSkill skill in c.Account.Skills) s.AddSFSObject(SkillObj(skill));
                k.PutSFSArray("s", s);
                k.PutUtfStringArray("u", c.Account.SkillSets.SelectMany(x => x).ToArray());
                k.PutByte("n", c.Account.SkillSet);
                c.D.PutSFSObject("k", k);
            };
            commands["cukc2z"] = c =>
            {
                int set = c.Params.GetInt("t"), index = c.Params.GetInt("i");
                string id = c.Params.GetUtfString("s");
                if (set < 0 || set >= c.Account.SkillSets.Count || index < 0 || index >= c.Account.SkillSets[set].Length) { Fail(c, "USING_INDEX_ERROR"); return; }
                if (id != "0" && Skill(c.Account, id) == null) { Fail(c, "NOT_HAVE_THIS_SKILL"); return; }
                if (id != "0" && Array.IndexOf(c.Account.SkillSets[set], id) >= 0 && c.Account.SkillSets[set][index] != id) { Fail(c, "DUPLICATE_USING_SKILL"); return; }
                c.Account.SkillSets[set][index] = id;
                c.D.PutUtfStringArray("u", c.Account.SkillSets.SelectMany(x => x).ToArray());
                c.D.PutByte("n", (byte)set);
            };
            commands["sluc2z"] = c =>
            {
                SfsAccount a = c.Account;
                SfsSkill skill = Skill(a, c.Params.GetUtfString("s"));
                JsonElement levels = c.Entry.GetProperty("skill_levels");
                if (skill == null) { Fail(c, "NOT_HAVE_THIS_SKILL"); return; }
                if (skill.Lv > levels.GetArrayLength()) { Fail(c, "IS_MAX_LEVEL"); return; }
                JsonElement step = levels[skill.Lv - 1];
                if (skill.Exp < data.Num(step, "exp")) { Fail(c, "EXP_NOT_ENOUGH"); return; }
                if (a.Silver < data.Num(step, "silver")) { Fail(c, "SILVER_NOT_ENOUGH"); return; }
                a.Silver -= data.Num(step, "silver");
                skill.Exp -= data.Num(step, "exp");
                skill.Lv++;
                AddExp(a, data.Num(step, "user_exp"));
                c.D.PutSFSObject("s", SkillObj(skill));
                c.D.PutShort("l", a.Level);
                c.D.PutLong("e", a.Exp);
                c.D.PutLong("g", a.Silver);
            };
            commands["cnsc2z"] = c =>
            {
                int set = c.Params.GetInt("s");
                if (set < 0 || set >= c.Account.SkillSets.Count) { Fail(c, "USING_INDEX_ERROR"); return; }
                c.Account.SkillSet = (byte)set;
                c.D.PutInt("s", set);
            };
            commands["skbc2z"] = c =>
            {
                int set = c.Params.GetByte("s");
                string[] k = c.Params.GetUtfStringArray("k");
                if (set >= c.Account.SkillSets.Count || k.Length > c.Account.SkillSets[set].Length) { Fail(c, "USING_INDEX_ERROR"); return; }
                if (k.Any(id => id != "0" && Skill(c.Account, id) == null)) { Fail(c, "NOT_HAVE_THIS_SKILL"); return; }
                if (k.Where(id => id != "0").GroupBy(id => id).Any(g => g.Count() > 1)) { Fail(c, "DUPLICATE_USING_SKILL"); return; }
                for (int i = 0; i < c.Account.SkillSets[set].Length; i++) c.Account.SkillSets[set][i] = i < k.Length ? k[i] : "0";
            };

            // Item
            commands["guec2z"] = c =>
            {
                ISFSObject e = SFSObject.NewInstance();
                SFSArray list = new SFSArray();
                foreach (SfsAvatar v in c.Account.Avatars) list.AddSFSObject(AvatarObj(v));
                e.PutSFSArray("a", list);
                e.PutLongArray("u", c.Account.EquippedAvatars);
                c.D.PutSFSObject("e", e);
            };
            commands["cuec2z"] = c =>
            {
                long lid = c.Params.GetLong("e");
                // The place is the avatar's part (ItemType head 1 .. pants 4); the list holds the parts from the head on.
                int pos = c.Params.GetShort("p") - 1;
                long[] using_ = c.Account.EquippedAvatars;
                if (pos < 0 || pos >= using_.Length) { Fail(c, "USING_INDEX_ERROR"); return; }
                if (lid != 0 && !c.Account.Avatars.Any(v => v.Lid == lid)) { Fail(c, "NO_THIS_EQUIP"); return; }
                if (lid == 0 && using_[pos] == 0) { Fail(c, "NOT_USING_EQUIP"); return; }
                if (lid != 0 && using_[pos] == lid) { Fail(c, "IS_USING_EQUIP"); return; }
                using_[pos] = lid;
                c.D.PutLongArray("u", using_);
            };

            // Mail
            commands["gumc2z"] = c =>
            {
                ISFSObject e = SFSObject.NewInstance();
                SFSArray list = new SFSArray();
                foreach (ISFSObject m in c.Account.Mails) list.AddSFSObject(SFSObject.NewFromBinaryData(m.ToBinary()));
                e.PutSFSArray("a", list);
                c.D.PutSFSObject("e", e);
                foreach (ISFSObject m in c.Account.Mails) m.PutByte("ms", 1);
            };
            commands["gmpc2z"] = MailPresent;
            commands["wmpc2z"] = c =>
            {
                if (c.Params.GetInt("u") == c.Account.UserNum) Fail(c, "CAN_NOT_SEND_SELF");
                else if (Player(c.Params.GetInt("u")) == null) Fail(c, "NO_THIS_USER");
            };
            commands["chmc2z"] = c => c.D.PutBool("c", c.Account.Mails.Any(m => m.GetByte("ms") == 0 && !Expired(m)));
            commands["gplc2z"] = c =>
            {
                SFSArray logs = new SFSArray();
                foreach (int u in c.Account.PvfLogs)
                {
                    JsonElement p = Player(u).Value;
                    ISFSObject record = SFSObject.NewInstance();
                    record.PutInt("w", data.Int(p.GetProperty("pvf")[0]));
                    record.PutInt("l", data.Int(p.GetProperty("pvf")[1]));
                    PutText(record, "m", data.Text(p, "n"));
                    record.PutLong("t", SfsData.Time(data.Text(p, "pvf_time")));
                    record.PutBool("d", data.Int(p.GetProperty("pvf")[0]) < data.Int(p.GetProperty("pvf")[1]));
                    SFSArray pair = new SFSArray();
                    pair.AddInt(u);
                    pair.AddSFSObject(record);
                    logs.AddSFSArray(pair);
                }
                ISFSObject d = SFSObject.NewInstance();
                d.PutSFSArray("d", logs);
                c.D.PutSFSObject("d", d);
            };
            commands["dplc2z"] = c =>
            {
                int u = c.Params.GetInt("u");
                if (u == -1) c.Account.PvfLogs.Clear();
                else if (!c.Account.PvfLogs.Remove(u)) Fail(c, "NO_THIS_PVF_LOG");
            };

            // Buddies
            commands["gubc2z"] = c =>
            {
                SFSArray records = new SFSArray(), states = new SFSArray(), buddies = new SFSArray();
                foreach (JsonElement p in Players())
                {
                    int u = data.Num(p, "u");
                    byte s = c.Account.Buddies[u];
                    // The friends and the requests to the player; invitations the player sent wait on the other side.
                    if (s != 1 && s != 3) continue;
                    SFSArray pair = new SFSArray();
                    pair.AddInt(u);
                    ISFSObject wl = SFSObject.NewInstance();
                    wl.PutInt("w", data.Int(p.GetProperty("pvf")[0]));
                    wl.PutInt("l", data.Int(p.GetProperty("pvf")[1]));
                    pair.AddSFSObject(wl);
                    records.AddSFSArray(pair);
                    ISFSObject us = SFSObject.NewInstance();
                    us.PutInt("u", u);
                    us.PutByte("s", s);
                    states.AddSFSObject(us);
                    buddies.AddSFSObject(Row(p));
                }
                ISFSObject e = SFSObject.NewInstance();
                e.PutSFSArray("p", records);
                e.PutSFSArray("s", states);
                e.PutSFSArray("b", buddies);
                c.D.PutSFSObject("e", e);
                c.D.PutInt("f", c.Account.PvfRewards);
                c.D.PutInt("fa", c.Account.PvfRewardBought);
            };
            commands["fbc2z"] = c =>
            {
                long code = c.Params.GetLong("f");
                string name = Text(c.Params, "n");
                c.D.PutSFSArray("f", Rows(Players().Where(p => FriendCode(p) == code || (name.Length > 0 && data.Text(p, "n").IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))));
            };
            commands["ibc2z"] = c =>
            {
                if (!BuddyRoom(c)) return;
                Buddy(c, c.Params.GetInt("b"), new byte[] { 0 }, 2, "NOT_GET_INVITED");
            };
            commands["abc2z"] = c =>
            {
                if (!BuddyRoom(c)) return;
                Buddy(c, c.Params.GetInt("b"), new byte[] { 3 }, 1, "NOT_GET_INVITED");
            };
            commands["dbc2z"] = c => Buddy(c, c.Params.GetInt("b"), new byte[] { 3 }, 0, "NOT_GET_INVITED");
            commands["dlbc2z"] = c => Buddy(c, c.Params.GetInt("b"), new byte[] { 1 }, 0, "NOT_YOUR_FRIEND");
            commands["asbc2z"] = c =>
            {
                JsonElement? p = Players().Cast<JsonElement?>().FirstOrDefault(x => FriendCode(x.Value) == c.Params.GetLong("f"));
                if (c.Params.GetLong("f") == c.Account.FriendCode) Fail(c, "CAN_NOT_SET_SELF");
                else if (p == null) Fail(c, "NO_THIS_USER");
                else Buddy(c, data.Num(p.Value, "u"), new byte[] { 0, 2, 3 }, 1, "ALREADY_FRIENDS");
            };
            commands["src2z"] = c =>
            {
                long code = c.Params.GetLong("r");
                if (c.Account.Recommender != 0) Fail(c, "IS_HAVE_RECOMMEND");
                else if (code == c.Account.FriendCode) Fail(c, "CAN_NOT_SET_SELF");
                else if (!Players().Any(p => FriendCode(p) == code)) Fail(c, "NO_THIS_USER");
                else
                {
                    c.Account.Recommender = code;
                    c.Account.AchieveProgress[data.Num(c.Entry, "theme")] = 1;
                }
            };
            commands["gbdc2z"] = c =>
            {
                JsonElement? p = Player(c.Params.GetInt("u"));
                if (p == null) Fail(c, "NO_THIS_USER");
                else c.D.PutSFSObject("d", Detail(p.Value));
            };
            commands["chbc2z"] = c => c.D.PutBool("c", c.Account.Buddies.Values.Any(s => s == 3));
            commands["spfbc2z"] = c =>
            {
                JsonElement? p = Player(c.Params.GetInt("b"));
                bool global = c.Params.GetBool("g");
                if (p == null) Fail(c, "NO_THIS_USER");
                else if (c.Params.GetBool("r") && !c.Account.PvfLogs.Contains(data.Num(p.Value, "u"))) Fail(c, "NOT_REVENGE_TARGET");
                else if (!c.Params.GetBool("r") && (global ? !p.Value.GetProperty("global").GetBoolean() : c.Account.Buddies[data.Num(p.Value, "u")] != 1)) Fail(c, "PLAYER_NOT_IN_LIST");
                else c.D.PutSFSObject("d", Detail(p.Value));
            };
            commands["epfbc2z"] = c =>
            {
                int u = c.Params.GetInt("u");
                if (Player(u) == null) { Fail(c, "NO_THIS_USER"); return; }
                if (c.Params.GetBool("g")) c.Account.PvfChallenged.Add(u);
                PvfResult(c, true);
            };
            commands["srbc2z"] = c => c.D.PutSFSArray("a", Rows(Players().Where(p => c.Account.Buddies[data.Num(p, "u")] == 0)));
            commands["grlc2z"] = c =>
            {
                int type = c.Params.GetInt("t");
                SFSArray list = new SFSArray();
                foreach (JsonElement p in Players().OrderByDescending(p => data.Num(p, "s")))
                {
                    ISFSObject row = SFSObject.NewInstance();
                    row.PutInt("i", data.Num(p, "u"));
                    PutText(row, "n", data.Text(p, "n"));
                    row.PutInt("r", data.Num(p, "r"));
                    row.PutShort("l", (short)data.Num(p, "l"));
                    if (type == 2) row.PutFloat("v", data.Num(p, "w") / (float)(data.Num(p, "w") + 10));
                    else if (type == 6) row.PutFloat("v", (float)p.GetProperty("skill_lv").EnumerateArray().Average(x => data.Int(x)));
                    else row.PutInt("v", type == 1 ? data.Num(p, "s") : data.Num(p, "w"));
                    list.AddSFSObject(row);
                }
                c.D.PutInt("t", type);
                c.D.PutSFSArray("a", list);
            };
            commands["gppc2z"] = GlobalPvf;
            commands["rplc2z"] = c =>
            {
                SfsAccount a = c.Account;
                bool free = a.PvfRefresh < data.Num(c.Entry, "free_refresh");
                int cost = free ? 0 : data.Num(c.Entry, "silver_cost");
                if (a.PvfListStart + data.Num(c.Entry, "cd_seconds") * 1000L > SfsData.Time("$now")) { Fail(c, "REFRESH_CDING"); return; }
                if (a.PvfRefresh >= data.Num(c.Entry, "max_refresh")) { Fail(c, "REFRESH_TIMES_MAX"); return; }
                if (a.Silver < cost) { Fail(c, "SILVER_NOT_ENOUGH"); return; }
                a.Silver -= cost;
                a.PvfRefresh++;
                a.PvfListStart = 0;
                a.PvfChallenged.Clear();
                c.D.PutLong("s", a.Silver);
                c.D.PutInt("p", a.Point);
                GlobalPvf(c);
            };
            commands["spec2z"] = c =>
            {
                if (Array.IndexOf(Dummies(), c.Params.GetUtfString("i")) < 0) Fail(c, "NOT_HAVE_PVF_ENEMY");
            };
            commands["efec2z"] = c =>
            {
                if (Array.IndexOf(Dummies(), c.Params.GetUtfString("u")) < 0) { Fail(c, "NOT_HAVE_PVF_ENEMY"); return; }
                PvfResult(c, false);
            };
            commands["brtc2z"] = c =>
            {
                int cost = data.Num(c.Entry, "point_cost");
                if (c.Account.PvfRewardBought >= data.Num(c.Entry, "max_times")) { Fail(c, "IS_MAX_REWARD_TIMES"); return; }
                if (c.Account.Point < cost) { Fail(c, "POINT_NOT_ENOUGH"); return; }
                c.Account.Point -= cost;
                c.D.PutInt("p", c.Account.Point);
                c.D.PutLong("s", c.Account.Silver);
                c.D.PutInt("fa", ++c.Account.PvfRewardBought);
            };

            // Mall: the command names of MallCmd.MallItems and MallCmd.BuyMallItem
            commands["gmic2z"] = MallItems;
            commands["bmic2z"] = BuyMallItem;

            // Daily quests: every daily theme is open; a quest is reached when its theme's progress is at its demand
            commands["gdqc2z"] = c =>
            {
                ISFSObject v = SFSObject.NewInstance();
                v.PutIntArray("t", missions.Where(m => m.Daily).Select(m => m.Theme).Distinct().ToArray());
                v.PutSFSArray("b", ReachedMissions(c.Account, true, new DateTimeOffset(DateTime.UtcNow.Date.AddDays(1)).ToUnixTimeMilliseconds()));
                v.PutSFSArray("a", MissionProgress(c.Account.DailyProgress));
                c.D.PutSFSObject("v", v);
            };
            commands["gdrc2z"] = c => Reward(c, true, "NOT_COMPLETE_QUEST", "NO_THIS_DAILY_QUEST");
            commands["ccqc2z"] = c => c.D.PutBool("b", missions.Any(m => m.Daily && Reached(c.Account, m) && !c.Account.RewardsTaken.Contains(m.Id)));

            // Rank game: the competition stage (SmartFoxServer.CompetitionStage; 0-1 the first week, 2-3 the second, 4 and over
            // closed) decides when one may enter and fight; the entry's "ranks" hold each rank's fee and conditions.
            commands["gurc2z"] = c =>
            {
                SfsAccount a = c.Account;
                ISFSObject d = SFSObject.NewInstance();
                d.PutInt("w", a.RankWins);
                d.PutInt("l", a.RankLoses);
                d.PutInt("c", a.RankBestStreak);
                d.PutInt("t", a.RankStreak);
                JsonElement notices = c.Entry.GetProperty("notice_by_stage");
                d.PutInt("m", data.Int(notices[Math.Min(CompetitionStage, notices.GetArrayLength() - 1)]));
                c.D.PutSFSObject("d", d);
            };
            commands["rrgc2z"] = c =>
            {
                SfsAccount a = c.Account;
                int rank = c.Params.GetInt("r");
                JsonElement need;
                if (CompetitionStage > 3) { Fail(c, "NOT_AVAILABLE_TIME"); return; }
                if (a.ChallengeRank != 0) { Fail(c, "ALREADY_REGISTER"); return; }
                if (rank < a.Rank || rank > a.Rank + 2 || !c.Entry.GetProperty("ranks").TryGetProperty(rank.ToString(), out need)) { Fail(c, "RANK_ERROR"); return; }
                if (a.Level < data.Num(need, "lv")) { Fail(c, "LEVEL_TOO_LOW"); return; }
                if (a.Skills.Count < data.Num(need, "skill_amount")) { Fail(c, "SKILL_COUNT_NOT_ENOUGH"); return; }
                if (a.Score < data.Num(need, "score")) { Fail(c, "SCORE_TOO_LOW"); return; }
                int fee = data.Num(need, "fee");
                if (a.Silver < fee) { Fail(c, "SILVER_NOT_ENOUGH"); return; }
                a.Silver -= fee;
                a.ChallengeRank = rank;
                c.D.PutLong("s", a.Silver);
            };
            commands["srgc2z"] = c =>
            {
                if (c.Account.ChallengeRank == 0) { Fail(c, "NOT_REGISTER"); return; }
                if (CompetitionStage > 3) { Fail(c, "NOT_AVAILABLE_TIME"); return; }
                if (!PayEnergy(c)) return;
                c.D.PutShort("e", c.Account.Energy);
                c.D.PutSFSObject("d", Detail(Opponent(c.Params.GetInt("t"))));
            };
            commands["ergc2z"] = c =>
            {
                SfsAccount a = c.Account;
                int winner = c.Params.GetSFSObject("b").GetInt("w");
                c.D.PutInt("w", winner);
                if (winner != a.UserNum)
                {
                    a.RankLoses++;
                    a.RankStreak = 0;
                    c.R = Code("PVP_LOSE");
                    c.D.PutInt("wc", 0);
                    c.D.PutInt("lc", a.RankStreak);
                    return;
                }
                a.RankWins++;
                a.RankBestStreak = Math.Max(a.RankBestStreak, ++a.RankStreak);
                c.D.PutInt("wc", a.RankStreak);
                c.D.PutInt("lc", 0);
                // Enough wins in the rank entered lift the player to it; its reward waits to be taken.
                bool rise = a.ChallengeRank > a.Rank && a.RankWins >= data.Num(c.Entry, "rise_wins");
                c.D.PutBool("cr", rise);
                if (rise)
                {
                    a.PreviousRank = a.Rank;
                    a.Rank++;
                    a.RankRewardWaiting = true;
                }
                int bonus = data.Num(c.Entry, "bonus_gain");
                a.Bonus += bonus;
                c.D.PutInt("bp", a.Bonus);
                c.D.PutInt("bpc", bonus);
                Won(c);
            };
            commands["grgc2z"] = RankGameRanking;
            commands["crnc2z"] = c => c.Account.PreviousRank = 0;
            commands["gruc2z"] = c =>
            {
                if (!c.Account.RankRewardWaiting) { Fail(c, "IS_GOT_REWARD"); return; }
                c.Account.RankRewardWaiting = false;
                c.D.PutSFSObject("cd", Chest(c.Account, data.Text(c.Entry, "chest")));
            };
            commands["grdc2z"] = c =>
            {
                if (c.Account.DailyPayTaken) { Fail(c, "DUPLICATE_DAILY_PAY"); return; }
                // The rank's daily pay in gold (the _rank table's daily_pay).
                int gain = data.Int(c.Entry.GetProperty("pay_by_rank")[c.Account.Rank - 1]);
                c.Account.DailyPayTaken = true;
                c.Account.Silver += gain;
                c.D.PutInt("gv", gain);
                c.D.PutLong("v", c.Account.Silver);
            };

            // ProtocolManager
            commands["pmc2z"] = c =>
            {
                int cost = data.Num(c.Entry, "point_cost");
                int channel = c.Params.GetInt("c");
                if (channel < 1 || channel > 2) { Fail(c, "CHANNEL_FAIL"); return; }
                if (channel == 2)
                {
                    if (c.Account.Point < cost) { Fail(c, "POINT_NOT_ENOUGH"); return; }
                    c.Account.Point -= cost;
                    c.D.PutInt("p", c.Account.Point);
                }
                ISFSObject msg = SFSObject.NewInstance();
                msg.PutInt("c", channel);
                PutText(msg, "n", c.Account.CharName);
                PutText(msg, "m", Text(c.Params, "m"));
                foreach (Session s in sessions.Where(s => s.Account != null).ToArray()) SendExt(s, "gpmz2c", 0, msg);
            };
            commands["cmd"] = c => c.D.PutUtfString("cmd", c.Params.GetUtfString("cmd"));
        }

        /// <summary>The ranked competition's stage the server is in: 0-1 its first week, 2-3 its second (sent as the user info's
        /// o.s; the client's week is s / 2 + 1), 4 and over closed. It starts as the reply file's o.s.</summary>
        public int CompetitionStage { get; set; }

        /// <summary>The server's clock (local time), as every "$now" of the replies reads it; setting it shifts the clock.</summary>
        public DateTime Now
        {
            get { return DateTime.Now + SfsData.Shift; }
            set { SfsData.Shift = value - DateTime.Now; }
        }

        private void Fail(Call c, string result)
        {
            c.R = Code(result);
            c.D = SFSObject.NewInstance();
        }

        private static string Text(ISFSObject o, string key)
        {
            ByteArray b = o.GetByteArray(key);
            return b == null ? string.Empty : Encoding.UTF8.GetString(b.Bytes);
        }

        private static void PutText(ISFSObject o, string key, string text)
        {
            o.PutByteArray(key, new ByteArray(Encoding.UTF8.GetBytes(text ?? string.Empty)));
        }

        private bool NameTaken(string name, SfsAccount self)
        {
            return accounts.Values.Any(a => a != self && a.CharName == name) || Players().Any(p => data.Text(p, "n") == name);
        }

        private void UserInfo(Call c)
        {
            SfsAccount a = c.Account;
            JsonElement entry = data.Root.GetProperty("commands").GetProperty("guic2z");
            c.D = data.Obj(entry.GetProperty("d"));
            ISFSObject u = c.D.GetSFSObject("u");
            ISFSObject o = c.D.GetSFSObject("o");
            u.PutInt("n", a.UserNum);
            u.PutLong("f", a.FriendCode);
            u.PutInt("p", a.Point);
            u.PutInt("bp", a.Bonus);
            u.PutShort("l", a.Level);
            PutText(u, "cn", a.CharName);
            u.PutShort("b", a.Bone);
            u.PutLong("e", a.Exp);
            u.PutInt("r", a.Rank);
            u.PutInt("s", a.Score);
            u.PutLong("v", a.Silver);
            u.PutLong("rc", a.Recommender);
            u.PutShort("en", a.Energy);
            u.PutShort("em", a.EnergyMax);
            u.PutByte("t", a.TimeChests);
            u.PutShort("fc", a.FanCount);
            u.PutByte("fg", a.FanGet);
            o.PutLong("n", SfsData.Time("$now"));
            o.PutInt("s", CompetitionStage);
            o.PutInt("r", a.ChallengeRank);
            o.PutBool("c", a.PreviousRank != 0);
            o.PutInt("o", a.PreviousRank);
            o.PutBool("d", a.RankRewardWaiting);
            o.PutBool("p", !a.DailyPayTaken);
        }

        /// <summary>
        /// grgc2z: the ranked board of rank r: the players of the reply file who entered it ("pvt": rank, wins, losses, best
        /// streak) and the account if it entered it, by wins then best streak; a row is i[user, wins, losses, best streak],
        /// f[win rate]. The account's own place and row come as s and sf; a is the first "page" rows and the account's
        /// neighbourhood, l the place of its last row.
        /// </summary>
        private void RankGameRanking(Call c)
        {
            SfsAccount a = c.Account;
            int rank = c.Params.GetInt("r");
            var rows = Players().Where(p => p.TryGetProperty("pvt", out JsonElement v) && data.Int(v[0]) == rank)
                .Select(p => (User: data.Num(p, "u"), Name: data.Text(p, "n"), W: data.Int(p.GetProperty("pvt")[1]), L: data.Int(p.GetProperty("pvt")[2]), S: data.Int(p.GetProperty("pvt")[3])))
                .ToList();
            if (a.ChallengeRank == rank) rows.Add((a.UserNum, a.CharName, a.RankWins, a.RankLoses, a.RankBestStreak));
            rows = rows.OrderByDescending(r => r.W).ThenByDescending(r => r.S).ToList();
            Func<(int User, string Name, int W, int L, int S), ISFSObject> row = r =>
            {
                ISFSObject o = SFSObject.NewInstance();
                o.PutIntArray("i", new[] { r.User, r.W, r.L, r.S });
                o.PutFloatArray("f", new[] { r.W + r.L == 0 ? 0f : r.W / (float)(r.W + r.L) });
                PutText(o, "n", r.Name);
                return o;
            };
            int page = data.Num(c.Entry, "page");
            int mine = rows.FindIndex(r => r.User == a.UserNum);
            if (mine >= 0)
            {
                c.D.PutInt("s", mine + 1);
                c.D.PutSFSObject("sf", row(rows[mine]));
            }
            SFSArray list = new SFSArray();
            int last = 0;
            for (int i = 0; i < rows.Count; i++)
                if (i < page || Math.Abs(i - mine) <= 1 && mine >= 0)
                {
                    list.AddSFSObject(row(rows[i]));
                    last = i + 1;
                }
            c.D.PutInt("l", last);
            c.D.PutSFSArray("a", list);
        }

        private void CreateRole(Call c)
        {
            string name = Text(c.Params, "n");
            if (c.Account.Level > 0) { Fail(c, "IS_HAVE_ROLE"); return; }
            if (name.Trim().Length == 0) { Fail(c, "NAME_IS_EMPTY"); return; }
            if (NameTaken(name, c.Account)) { Fail(c, "NAME_DUPLICATE"); return; }
            c.Account.Level = 1;
            c.Account.CharName = name;
            c.Account.Bone = c.Params.GetShort("b");
            UserInfo(c);
        }

        private bool PayEnergy(Call c)
        {
            return PayEnergy(c, data.Num(c.Entry, "energy_cost"));
        }

        private bool PayEnergy(Call c, int cost)
        {
            if (c.Account.Energy < cost)
            {
                Fail(c, "ENERGY_NOT_ENOUGH");
                return false;
            }
            c.Account.Energy -= (short)cost;
            return true;
        }

        private IEnumerable<JsonProperty> MapStages()
        {
            return data.Entries(data.Root.GetProperty("stages"));
        }

        private JsonElement? MapStage(int stageId)
        {
            return MapStages().Where(p => data.Id(p.Name) == stageId.ToString()).Select(p => (JsonElement?)p.Value).FirstOrDefault();
        }

        private JsonElement? StageEnemy(JsonElement? stage, int enemyId)
        {
            if (stage == null) return null;
            return data.Entries(stage.Value.GetProperty("enemies")).Where(p => data.Id(p.Name) == enemyId.ToString()).Select(p => (JsonElement?)p.Value).FirstOrDefault();
        }

        private static int BestStars(SfsAccount a, int enemyId)
        {
            short stars;
            return a.Stages.Values.Select(x => x.TryGetValue(enemyId, out stars) ? stars : 0).DefaultIfEmpty(0).Max();
        }

        private static int StarsOf(SfsAccount a, int stageId)
        {
            Dictionary<int, short> scores;
            return a.Stages.TryGetValue(stageId, out scores) ? scores.Values.Sum(x => x) : 0;
        }

        /// <summary>A won battle: the exp total, the level after a level-up and the entry's chest (the client puts the exp and the
        /// level into the chest).</summary>
        private void Won(Call c)
        {
            if (AddExp(c.Account, data.Num(c.Entry, "exp_gain"))) c.D.PutShort("l", c.Account.Level);
            c.D.PutLong("e", c.Account.Exp);
            c.D.PutSFSObject("cd", Chest(c.Account, data.Text(c.Entry, "chest")));
        }

        /// <summary>Adds character exp, which counts within its level: a full level's worth (sluc2z's char_levels, as _level) raises
        /// the level, and a level-up refills the energy to its maximum, as the client does. True on a level-up.</summary>
        private bool AddExp(SfsAccount a, long exp)
        {
            short level = a.Level;
            a.Exp += exp;
            JsonElement charLevels = data.Root.GetProperty("commands").GetProperty("sluc2z").GetProperty("char_levels");
            while (a.Level > 0 && a.Level <= charLevels.GetArrayLength() && a.Exp >= data.Int(charLevels[a.Level - 1]))
            {
                a.Exp -= data.Int(charLevels[a.Level - 1]);
                a.Level++;
            }
            if (a.Level == level) return false;
            a.Energy = Math.Max(a.Energy, a.EnergyMax);
            return true;
        }

        /// <summary>An achievement or daily-quest reward (request key i): once per reached mission, the mission's present.</summary>
        private void Reward(Call c, bool daily, string notReached, string unknown)
        {
            string id = c.Params.GetUtfString("i");
            SfsMission m = missions.FirstOrDefault(x => x.Daily == daily && x.Id == id);
            if (m == null) { Fail(c, unknown); return; }
            if (c.Account.RewardsTaken.Contains(id)) { Fail(c, "IS_GOT_REWARD"); return; }
            if (!Reached(c.Account, m)) { Fail(c, notReached); return; }
            c.Account.RewardsTaken.Add(id);
            int type = PresentType(m.Present.GetProperty("t"));
            c.D.PutByte("t", (byte)type);
            c.D.PutSFSObject("p", Present(c.Account, type, data.Text(m.Present, "i"), data.Num(m.Present, "a")));
        }

        /// <summary>The tutorial's achievement (cfc2z's "achievement"), reached when the account finishes the tutorial.</summary>
        private SfsMission NoviceMission()
        {
            return missions.First(m => m.Id == data.Text(data.Root.GetProperty("commands").GetProperty("cfc2z"), "achievement"));
        }

        private static bool Reached(SfsAccount a, SfsMission m)
        {
            int progress;
            (m.Daily ? a.DailyProgress : a.AchieveProgress).TryGetValue(m.Theme, out progress);
            return progress >= m.Demand;
        }

        /// <summary>The reached missions of one kind, {i id, t time, g claimed}.</summary>
        private SFSArray ReachedMissions(SfsAccount a, bool daily, long time)
        {
            SFSArray list = new SFSArray();
            foreach (SfsMission m in missions.Where(x => x.Daily == daily && Reached(a, x)))
            {
                ISFSObject o = SFSObject.NewInstance();
                o.PutUtfString("i", m.Id);
                o.PutLong("t", time);
                o.PutBool("g", a.RewardsTaken.Contains(m.Id));
                list.AddSFSObject(o);
            }
            return list;
        }

        /// <summary>The progress of each theme, {t theme, p progress}.</summary>
        private static SFSArray MissionProgress(Dictionary<int, int> progress)
        {
            SFSArray list = new SFSArray();
            foreach (KeyValuePair<int, int> t in progress)
            {
                ISFSObject o = SFSObject.NewInstance();
                o.PutInt("t", t.Key);
                o.PutInt("p", t.Value);
                list.AddSFSObject(o);
            }
            return list;
        }

        private int PresentType(JsonElement t)
        {
            return t.ValueKind == JsonValueKind.String ? data.Root.GetProperty("present_types").GetProperty(t.GetString()).GetInt32() : t.GetInt32();
        }

        private SfsSkill Skill(SfsAccount a, string id)
        {
            return a.Skills.FirstOrDefault(s => s.Id == id);
        }

        private static ISFSObject SkillObj(SfsSkill s)
        {
            ISFSObject o = SFSObject.NewInstance();
            o.PutUtfString("i", s.Id);
            o.PutByte("l", s.Lv);
            o.PutLong("e", s.Exp);
            return o;
        }

        private SfsSkill AddSkillExp(SfsAccount a, string id, long exp)
        {
            SfsSkill s = Skill(a, id);
            if (s == null) a.Skills.Add(s = new SfsSkill { Id = id, Lv = 1 });
            s.Exp += exp;
            return s;
        }

        private static ISFSObject AvatarObj(SfsAvatar v)
        {
            ISFSObject o = SFSObject.NewInstance();
            o.PutLong("i", v.Lid);
            o.PutInt("o", 1);
            o.PutUtfString("t", v.Id);
            o.PutLong("c", v.Created);
            return o;
        }

        private SfsAvatar AddAvatar(SfsAccount a, string id)
        {
            SfsAvatar v = new SfsAvatar { Lid = ++nextLid, Id = id, Created = SfsData.Time("$now") };
            a.Avatars.Add(v);
            return v;
        }

        /// <summary>A chest payload (onGetChestReward): the reply file's gains for that chest id are added to the
        /// account and sent with the new totals.</summary>
        private ISFSObject Chest(SfsAccount a, string chestId)
        {
            ISFSObject cd = SFSObject.NewInstance();
            cd.PutUtfString("ci", chestId);
            JsonElement spec = default(JsonElement);
            bool known = false;
            foreach (JsonProperty p in data.Entries(data.Root.GetProperty("chests")))
            {
                if (data.Id(p.Name) == chestId)
                {
                    spec = p.Value;
                    known = true;
                }
            }
            if (!known) return cd;
            int gain;
            if ((gain = data.Num(spec, "gv")) != 0) { a.Silver += gain; cd.PutInt("gv", gain); cd.PutLong("v", a.Silver); }
            if ((gain = data.Num(spec, "gp")) != 0) { a.Point += gain; cd.PutInt("gp", gain); cd.PutInt("p", a.Point); }
            if ((gain = data.Num(spec, "gbp")) != 0) { a.Bonus += gain; cd.PutInt("gbp", gain); cd.PutInt("bp", a.Bonus); }
            if ((gain = data.Num(spec, "ge")) != 0) { a.Energy += (short)gain; cd.PutShort("ge", (short)gain); cd.PutShort("e", a.Energy); }
            if ((gain = data.Num(spec, "gexp")) != 0) { a.Exp += gain; cd.PutLong("exp", a.Exp); }
            JsonElement list;
            if (spec.TryGetProperty("k", out list))
            {
                SFSArray k = new SFSArray();
                foreach (JsonElement s in list.EnumerateArray()) k.AddSFSObject(SkillObj(AddSkillExp(a, data.Text(s, "id"), data.Num(s, "exp"))));
                cd.PutSFSArray("k", k);
            }
            if (spec.TryGetProperty("as", out list))
            {
                SFSArray avatars = new SFSArray();
                foreach (JsonElement id in list.EnumerateArray()) avatars.AddSFSObject(AvatarObj(AddAvatar(a, data.Str(id))));
                cd.PutSFSArray("as", avatars);
            }
            return cd;
        }

        /// <summary>A present payload (onGetPresentData) of the given PresentType, added to the account.</summary>
        private ISFSObject Present(SfsAccount a, int type, string id, int amount)
        {
            ISFSObject p = SFSObject.NewInstance();
            switch (type)
            {
                case 1:
                    SFSArray cds = new SFSArray();
                    for (int i = 0; i < Math.Max(1, amount); i++) cds.AddSFSObject(Chest(a, id));
                    p.PutSFSArray("cds", cds);
                    break;
                case 2:
                    p.PutSFSObject("eq", AvatarObj(AddAvatar(a, id)));
                    break;
                case 3:
                    ISFSObject it = SFSObject.NewInstance();
                    it.PutLong("i", ++nextLid);
                    it.PutInt("o", 1);
                    it.PutUtfString("t", id);
                    it.PutLong("c", SfsData.Time("$now"));
                    it.PutInt("a", amount);
                    p.PutSFSObject("it", it);
                    break;
                case 5:
                    a.Silver += amount;
                    p.PutInt("gg", amount);
                    p.PutLong("g", a.Silver);
                    break;
                case 6:
                    a.Energy += (short)amount;
                    p.PutShort("ge", (short)amount);
                    p.PutShort("e", a.Energy);
                    break;
                case 7:
                    a.Bonus += amount;
                    p.PutInt("gb", amount);
                    p.PutInt("b", a.Bonus);
                    break;
                case 8:
                    a.Point += amount;
                    p.PutInt("gr", amount);
                    p.PutInt("r", a.Point);
                    break;
                case 9:
                    p.PutSFSObject("sk", SkillObj(AddSkillExp(a, id, amount)));
                    break;
                case 10:
                    SFSArray k = new SFSArray();
                    k.AddSFSObject(SkillObj(AddSkillExp(a, id, amount)));
                    p.PutSFSArray("k", k);
                    break;
            }
            return p;
        }

        private void MailPresent(Call c)
        {
            List<ISFSObject> mails = c.Account.Mails;
            long id = c.Params.GetLong("i");
            c.D.PutLong("i", id);
            if (id == -1)
            {
                SFSArray ps = new SFSArray();
                List<ISFSObject> rewards = mails.Where(m => m.GetByte("it") != 0 && !Expired(m)).ToList();
                if (rewards.Count == 0) { Fail(c, "MAIL_NOT_HAVE_ITEM"); return; }
                foreach (ISFSObject m in rewards)
                {
                    ISFSObject one = SFSObject.NewInstance();
                    one.PutByte("t", m.GetByte("it"));
                    one.PutSFSObject("p", Present(c.Account, m.GetByte("it"), m.GetUtfString("ii"), m.GetInt("ia")));
                    ps.AddSFSObject(one);
                    mails.Remove(m);
                }
                c.D.PutSFSArray("ps", ps);
                return;
            }
            if (id == -2)
            {
                mails.RemoveAll(m => m.GetByte("it") == 0);
                return;
            }
            ISFSObject mail = mails.FirstOrDefault(m => m.GetLong("m") == id);
            if (mail == null || Expired(mail)) { Fail(c, "NOT_HAVE_THIS_MAIL"); return; }
            // A mail without an attachment is deleted by the same request, with nothing to give.
            c.D.PutByte("t", mail.GetByte("it"));
            c.D.PutSFSObject("p", Present(c.Account, mail.GetByte("it"), mail.GetUtfString("ii"), mail.GetInt("ia")));
            mails.Remove(mail);
        }

        private static bool Expired(ISFSObject mail)
        {
            return mail.GetLong("e") < SfsData.Time("$now");
        }

        private IEnumerable<JsonElement> Players()
        {
            return data.Root.GetProperty("players").EnumerateArray();
        }

        private JsonElement? Player(int userNum)
        {
            return Players().Cast<JsonElement?>().FirstOrDefault(p => data.Num(p.Value, "u") == userNum);
        }

        /// <summary>The opponent asked for, or the first global player when none is named.</summary>
        private JsonElement Opponent(int userNum)
        {
            return Player(userNum) ?? Players().First(p => p.GetProperty("global").GetBoolean());
        }

        private long FriendCode(JsonElement p)
        {
            return 880000000000L + data.Num(p, "u");
        }

        /// <summary>A player list row (Friend(ISFSObject, byte, bool)).</summary>
        private ISFSObject Row(JsonElement p)
        {
            ISFSObject o = SFSObject.NewInstance();
            o.PutInt("u", data.Num(p, "u"));
            PutText(o, "n", data.Text(p, "n"));
            o.PutShort("l", (short)data.Num(p, "l"));
            o.PutInt("r", data.Num(p, "r"));
            o.PutInt("s", data.Num(p, "s"));
            o.PutInt("w", data.Num(p, "w"));
            o.PutBool("o", p.GetProperty("o").GetBoolean());
            o.PutInt("k", data.Num(p, "k"));
            o.PutLong("f", FriendCode(p));
            return o;
        }

        private SFSArray Rows(IEnumerable<JsonElement> players)
        {
            SFSArray a = new SFSArray();
            foreach (JsonElement p in players) a.AddSFSObject(Row(p));
            return a;
        }

        /// <summary>A player's detail (Friend(ISFSObject, bool) under "d", CharInfoUI.SetFriendData).</summary>
        private ISFSObject Detail(JsonElement p)
        {
            ISFSObject o = Row(p);
            o.PutShort("b", (short)data.Num(p, "b"));
            SFSArray skills = new SFSArray(), avatars = new SFSArray(), levels = new SFSArray();
            foreach (JsonElement s in p.GetProperty("skills").EnumerateArray()) skills.AddByteArray(new ByteArray(Encoding.UTF8.GetBytes(data.Str(s))));
            foreach (JsonElement v in p.GetProperty("avatars").EnumerateArray()) avatars.AddByteArray(new ByteArray(Encoding.UTF8.GetBytes(data.Str(v))));
            foreach (JsonElement l in p.GetProperty("skill_lv").EnumerateArray()) levels.AddByte((byte)data.Int(l));
            o.PutSFSArray("sa", skills);
            o.PutSFSArray("aa", avatars);
            o.PutSFSArray("sal", levels);
            int w = data.Num(p, "w");
            o.PutInt("lc", w / 2);
            o.PutInt("wr", w / 3);
            o.PutInt("lcr", w / 6);
            o.PutInt("fw", data.Int(p.GetProperty("pvf")[0]));
            o.PutInt("fl", data.Int(p.GetProperty("pvf")[1]));
            PutText(o, "gn", string.Empty);
            return o;
        }

        private void Buddy(Call c, int userNum, byte[] from, byte to, string otherwise)
        {
            if (userNum == c.Account.UserNum) { Fail(c, "CAN_NOT_SET_SELF"); return; }
            if (Player(userNum) == null) { Fail(c, "NO_THIS_USER"); return; }
            byte now = c.Account.Buddies[userNum];
            if (Array.IndexOf(from, now) < 0) { Fail(c, now == 1 ? "ALREADY_FRIENDS" : otherwise); return; }
            c.Account.Buddies[userNum] = to;
        }

        /// <summary>The global PvF list (gppz2c, also sent by a refresh): the global players, those already challenged on this list,
        /// the dummies, the refreshes used and when the list clears; a list made more than list_seconds ago is made anew.</summary>
        private void GlobalPvf(Call c)
        {
            JsonElement entry = data.Root.GetProperty("commands").GetProperty("gppc2z");
            long life = data.Num(entry, "list_seconds") * 1000L, now = SfsData.Time("$now");
            IEnumerable<JsonElement> global = Players().Where(p => p.GetProperty("global").GetBoolean());
            if (c.Account.PvfListStart + life <= now)
            {
                if (c.Account.PvfListStart != 0) c.Account.PvfChallenged.Clear();
                c.Account.PvfListStart = now;
            }
            c.D.PutInt("c", c.Account.PvfRefresh);
            c.D.PutLong("t", c.Account.PvfListStart + life);
            c.D.PutIntArray("b", global.Select(p => data.Num(p, "u")).Where(c.Account.PvfChallenged.Contains).ToArray());
            c.D.PutSFSArray("a", Rows(global));
            c.D.PutUtfStringArray("e", Dummies());
        }

        private string[] Dummies()
        {
            return data.Obj(data.Root.GetProperty("commands").GetProperty("gppc2z").GetProperty("d")).GetUtfStringArray("e");
        }

        /// <summary>The end of a PvF fight (epfbz2c with its stars, efez2c): a win takes a chest while the prizes of the day and those
        /// bought last; "f" is the prizes taken.</summary>
        private void PvfResult(Call c, bool stars)
        {
            SfsAccount a = c.Account;
            bool won = c.Params.GetSFSObject("b").GetBool("w");
            if (won && a.PvfRewards < data.Num(c.Entry, "prizes") + a.PvfRewardBought)
            {
                a.PvfRewards++;
                c.D.PutSFSObject("cd", Chest(a, data.Text(c.Entry, "chest")));
            }
            if (stars)
            {
                short ss = (short)(won ? data.Num(c.Entry, "stars") : 0);
                a.FanCount += ss;
                c.D.PutShort("ss", ss);
            }
            c.D.PutInt("f", a.PvfRewards);
        }

        /// <summary>Inviting or accepting is refused while the friend list holds max_buddies friends.</summary>
        private bool BuddyRoom(Call c)
        {
            if (c.Account.Buddies.Values.Count(s => s == 1) < data.Num(c.Entry, "max_buddies")) return true;
            Fail(c, "BUDDIES_SIZE_FULL");
            return false;
        }

        private void MallItems(Call c)
        {
            JsonElement mall = data.Root.GetProperty("mall");
            ISFSObject reply = SFSObject.NewInstance();
            reply.PutLong(data.Text(mall, "end_time"), SfsData.Time("$now+1d"));
            foreach (string list in new[] { "another_items", "items", "chests" })
            {
                SFSArray rows = new SFSArray();
                foreach (JsonProperty item in data.Entries(mall.GetProperty("prices")).Where(p => data.Text(p.Value, "list") == list))
                {
                    int bought;
                    ISFSObject row = SFSObject.NewInstance();
                    row.PutUtfString(data.Text(mall, "id"), data.Id(item.Name));
                    row.PutInt(data.Text(mall, "amount"), c.Account.Bought.TryGetValue(data.Id(item.Name), out bought) ? bought : 0);
                    rows.AddSFSObject(row);
                }
                reply.PutSFSArray(data.Text(mall, list), rows);
            }
            c.R = Code("MALL_END");
            c.D.PutSFSObject(data.Text(mall, "reply"), reply);
        }

        /// <summary>A mall purchase. There is no payment here: an item paid in real money (a receipt, or a
        /// real-money item type or price) is refused with PURCHASE_ERROR. Success answers MALL_END.</summary>
        private void BuyMallItem(Call c)
        {
            JsonElement mall = data.Root.GetProperty("mall");
            SfsAccount a = c.Account;
            int type = c.Params.GetByte(data.Text(mall, "req_item_type"));
            string id = c.Params.GetUtfString(data.Text(mall, "req_item_id"));
            int amount = Math.Max(1, c.Params.GetInt(data.Text(mall, "req_amount")));
            string typeName = mall.GetProperty("item_types").EnumerateObject().Where(p => p.Value.GetInt32() == type).Select(p => p.Name).FirstOrDefault();
            JsonProperty item = data.Entries(mall.GetProperty("prices")).FirstOrDefault(p => data.Id(p.Name) == id);
            bool forSale = item.Name != null;
            JsonElement price = item.Value;
            bool realMoney = c.Params.ContainsKey(data.Text(mall, "req_receipt"))
                || mall.GetProperty("real_money_types").EnumerateArray().Any(t => t.GetString() == typeName)
                || (forSale && data.Text(price, "currency") == "money");
            if (realMoney) { Fail(c, "PURCHASE_ERROR"); return; }
            if (!forSale) { Fail(c, "NOT_FOR_SELL"); return; }
            if (typeName == null || typeName != data.Text(price, "type")) { Fail(c, "MALL_TYPE_ERROR"); return; }
            if (typeName == "avatar" && a.Avatars.Any(v => v.Id == id)) { Fail(c, "DUPLICATE_EQUIP"); return; }
            // The units bought before decide each unit's price: the first "free" cost nothing, the paid ones stop at "limit",
            // and a "rising" price is the unit price times the units bought before plus one.
            int before, free = data.Num(price, "free"), limit = data.Num(price, "limit", int.MaxValue);
            a.Bought.TryGetValue(id, out before);
            if (before + amount - free > limit) { Fail(c, "AMOUNT_NOT_ENOUGH"); return; }
            long cost = 0;
            for (int unit = before; unit < before + amount; unit++)
                if (unit >= free) cost += (long)data.Num(price, "price") * (price.TryGetProperty("rising", out JsonElement rising) && rising.GetBoolean() ? unit + 1 : 1);
            string currency = data.Text(price, "currency");
            if (currency == "point" && a.Point < cost) { Fail(c, "POINT_NOT_ENOUGH"); return; }
            if (currency == "silver" && a.Silver < cost) { Fail(c, "SILVER_NOT_ENOUGH"); return; }
            if (currency == "point") a.Point -= (int)cost;
            if (currency == "silver") a.Silver -= cost;
            int gain = data.Num(price, "gain") * amount;
            a.Bought[id] = before + amount;
            switch (typeName)
            {
                case "skill":
                    // The skill is learnt if new, its exp kept; "st" is its end time, and a bought skill has none (0).
                    AddSkillExp(a, id, 0);
                    c.D.PutUtfString(data.Text(mall, "ans_skill"), id);
                    c.D.PutLong(data.Text(mall, "ans_skill_time"), 0);
                    break;
                case "avatar":
                    c.D.PutSFSObject(data.Text(mall, "ans_avatar"), AvatarObj(AddAvatar(a, id)));
                    break;
                case "gold":
                    a.Silver += gain;
                    break;
                case "chest":
                    c.D.PutSFSObject(data.Text(mall, "ans_chest"), Chest(a, id));
                    break;
                case "energy":
                    a.Energy += (short)gain;
                    c.D.PutShort(data.Text(mall, "ans_energy"), a.Energy);
                    break;
            }
            c.R = Code("MALL_END");
            c.D.PutInt(data.Text(mall, "ans_point"), a.Point);
            c.D.PutLong(data.Text(mall, "ans_silver"), a.Silver);
        }
    }
}
