/*
 * Checks how game types fill themselves from the template tables for fixed ids. The tests cover
 * skills with their action parts, buffs and their cooldown calls, and a passive skill that
 * downloads its effects from a local HTTP server. They also cover heroes, monsters and avatars, a
 * player with no table row that is reported to the test server, and a banded sum helper. Every
 * test but the last runs inside a Scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class TemplateTests
{
    [Fact]
    public void SkillReadsItsTemplateAndAllSixActionParts()
    {
        using (new Scene())
        {
            SkillData skill = new SkillData(1001, 12, true);
            Assert.Equal("Fire Slash", skill.name);
            Assert.Equal("Slashes the enemy with fire.", skill.about);
            Assert.Equal("skill_1001", skill.icon);
            Assert.Equal(120, skill.hurt);
            Assert.Equal(220f, skill.baseValue);
            // Compared to 4 decimal places because the color component is a float.
            Assert.Equal(0.9945f, skill.effectColor.x, 4);
            // Attribute keys are enum values given by number.
            Assert.Equal(0.5f, skill.correctAttr[(GameY.AttributeType)1]);
            Assert.Equal(0.25f, skill.correctAttr[(GameY.AttributeType)2]);
            Assert.Equal(0.1f, skill.correctTargetAttr[(GameY.AttributeType)3]);
            Assert.Equal(new[] { 2001, 2002 }, skill.buffList.Select(b => b.id));

            Assert.Equal((GameY.SkillMoveType)1, skill.releasePart.moveType);
            Assert.True(skill.releasePart.moveAct);
            Assert.Equal(0.5f, skill.releasePart.moveTime);
            Assert.Equal("fx_back", skill.releasePart.effectNameB);
            Assert.Equal(1.5f, skill.releasePart.endTime);
            Assert.Equal(2, skill.functionPart.combo);
            Assert.Equal(new[] { 0.1f, 0.2f }, skill.functionPart.deltaTime);
            Assert.Equal(0.3f, skill.functionPart.flyTime);
            Assert.Equal(0.8f, skill.effectPart.endTime);
            Assert.True(skill.effectPart.waitCamera);
            Assert.Equal((GameY.CameraBack)1, skill.effectPart.cameraBack);
            Assert.Equal(new[] { 0.5f }, skill.specialPart.endTime);
            Assert.Equal(new[] { 0.4f }, skill.cameraPart.BackStay);
            Assert.Equal("snd_effect", skill.audioPart.effectAudio);
            Assert.Equal(0.3f, skill.audioPart.delayEffect);
            // The effect names the parts need downloaded, in the order they are listed.
            Assert.Equal(new[] { "fx_start", "fx_back", "fx_fly", "fx_all", "fx_hit1", "fx_hit2" }, skill.downloadList);

            // A release that doesn't move and a function with no combo or fly effect.
            SkillData still = new SkillData(1002, 1, false);
            // Skill 1002 has no move, so moveType is None, unset arrays stay null and missing
            // audio is an empty string.
            Assert.Equal(GameY.SkillMoveType.None, still.releasePart.moveType);
            Assert.Equal(1.0f, still.releasePart.endTime);
            Assert.Null(still.functionPart.deltaTime);
            Assert.Equal(0.5f, still.functionPart.endTime);
            Assert.Null(still.cameraPart.index);
            Assert.Equal(string.Empty, still.audioPart.releaseAudio);
        }
    }

    [Fact]
    public void BuffsFromTheSkillColumnTheirMarkBuffAndCopies()
    {
        using (new Scene())
        {
            List<BuffData> buffs = new SkillData(1001, 12, true).buffList;
            // The list keeps the column's order: the attribute buff 2001 first, then the mark
            // buff.
            BuffData attr = buffs[0];
            Assert.Equal(GameY.BuffType.Attr, attr.type);
            Assert.Equal(0.5f, attr.hit);
            Assert.False(attr.isMe);
            Assert.Equal(105f, attr.value);
            Assert.Equal(3, attr.addMax);

            BuffData mark = buffs[1];
            Assert.Equal(GameY.BuffType.Mark, mark.type);
            Assert.True(mark.isMe);
            Assert.Equal(-10f, mark.value);
            Assert.Equal(3, mark.markLayerMax);
            Assert.Equal(2003, mark.markBuff);
            Assert.Equal(2, mark.markTurn);

            // The true flag builds the buff the mark places: id matches markBuff 2003, cdNow
            // matches markTurn 2, and value is carried over.
            BuffData marked = new BuffData(mark, true);
            Assert.Equal(2003, marked.id);
            Assert.Equal(2, marked.cdNow);
            Assert.Equal(-10f, marked.value);
            Assert.Equal(GameY.BuffType.Triggle, marked.type);
            Assert.Equal(GameY.SkillSpecielType.DeadCall, marked.speciel);
            Assert.Equal("buff_trigger", marked.icon);

            // CDFlow takes attr's cdNow from 2 to 1, yet the copy made afterwards reports cdNow 2,
            // equal to cd, so copying does not carry the running count.
            attr.CDFlow();
            BuffData copy = new BuffData(attr);
            Assert.Equal(new object[] { 2001, 105f, 0.5f, 3, 2, 2 }, new object[] { copy.id, copy.value, copy.hit, copy.addMax, copy.cd, copy.cdNow });
            Assert.Equal(1, attr.cdNow);
            // CDRest sets cdNow back to cd (2) and CDClear sets it to 0.
            attr.CDRest();
            Assert.Equal(2, attr.cdNow);
            attr.CDClear();
            Assert.Equal(0, attr.cdNow);
        }
    }

    [Fact]
    public void PassiveRegistersItsDeadCallSkillAndFetchesItsEffectsOnce()
    {
        // The HTTP server needs a port before it starts because its prefix is a full URL.
        int port = FreePort();
        HttpListener http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + port + "/res/");
        http.Start();
        int requests = 0;
        // Serves any path under /res/ with "art of " plus the last segment and counts the
        // requests; the loop ends when stopping the listener makes GetContext throw one of the
        // caught exceptions.
        Thread serve = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    Interlocked.Increment(ref requests);
                    byte[] body = Encoding.UTF8.GetBytes("art of " + context.Request.Url.Segments.Last());
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        });
        // Background, so a test that fails before Stop does not keep the process alive.
        serve.IsBackground = true;
        serve.Start();
        string[] names = { "fx_dead", "fx_dead_all", "fx_dead_hit" };
        foreach (string name in names)
        {
            // Clears cached copies so the files have to be fetched again.
            File.Delete(Path.Combine(Application.persistentDataPath, name));
        }
        using (Scene scene = new Scene(true, "http://127.0.0.1:" + port + "/res/"))
        {
            FighterData fighter = new FighterData();
            PassiveSkillData passive = new PassiveSkillData(fighter, 3001, 1);
            Assert.Equal(0.5f, passive.triggerRadio, 4);
            Assert.Equal(-150f, passive.triggerAttr[(GameY.AttributeType)1]);
            Assert.Equal(10f, passive.triggerBuff.value);
            Assert.Equal("Undying Will", passive.name);
            // Constructing the passive registers skill 1002 on the fighter as its dead skill and
            // forces the dead call.
            Assert.Same(fighter.triggerSkillList[1002], fighter.deadSkill);
            Assert.True(fighter.fourceDeadCall);

            // A second passive with the same id, on another fighter, asks for the same three
            // effects.
            new PassiveSkillData(new FighterData(), 3001, 1);
            scene.Until(() => names.All(n => File.Exists(Path.Combine(Application.persistentDataPath, n))));
            // Extra frames give a duplicate download time to show up before the count is checked;
            // 3 means one fetch per file.
            scene.Frames(5);
            Assert.Equal("art of fx_dead_hit", File.ReadAllText(Path.Combine(Application.persistentDataPath, "fx_dead_hit")));
            Assert.Equal(3, requests);
        }
        http.Stop();
    }

    [Fact]
    public void HeroMonsterAndAvatarFromTheirTables()
    {
        using (new Scene())
        {
            // mainHero is static, so rid 1 is added only for this test and removed in finally.
            HeroBase.mainHero.Add(1);
            try
            {
                HeroBase main = new HeroBase { rid = 1, weaponID = 11, wingID = 13 };
                main.GetHeroData();
                Assert.True(main.main);
                Assert.Equal(new object[] { "head_1", "hero_1", "body_1", 0.5f, GameY.FighterType.Hero, (GameY.QualityType)3 },
                    new object[] { main.icon, main.prefab, main.half, main.radius, main.type, main.quality });
                main.mod = new GameObject("mod").transform;
                // As a main hero, Avatar puts the weapon and the wing under mod as children named
                // by their ids.
                main.Avatar();
                Assert.Equal(new[] { "11", "13" }, Engine.objects.Where(o => o.transform.parent == main.mod).Select(o => o.name));

                HeroBase other = new HeroBase { rid = 2, weaponID = 21, mod = new GameObject("other").transform };
                other.GetHeroData();
                Assert.False(HeroBase.IsMainHero(2));
                // rid 2 is not in mainHero, so Avatar attaches nothing even though a weaponID is
                // set.
                other.Avatar();
                Assert.DoesNotContain(Engine.objects, o => o.transform.parent == other.mod);

                HeroBase monster = new HeroBase { rid = 5001 };
                monster.GetMonsterData();
                Assert.Equal(new object[] { "monster_5001", 0.8f, 1.5f }, new object[] { monster.prefab, monster.radius, monster.volume });
            }
            finally
            {
                HeroBase.mainHero.Remove(1);
            }
        }
    }

    [Fact]
    public void PlayerWithoutATemplateRowIsReportedToTheServer()
    {
        using (Scene scene = new Scene())
        {
            PlayerBase player = new PlayerBase { id = 7, rid = 2 };
            player.GetHeroData();
            Assert.Equal("hero_2", player.prefab);

            // 999 has no hero row: GetHeroData sends protocol 105 with the player's id and rid to
            // the server and keeps the earlier prefab.
            player.rid = 999;
            player.GetHeroData();
            // Read blocks on peer, so the report must already be sent, or the 5-second receive
            // timeout throws.
            ReceiveParse report = new ReceiveParse(scene.Read());
            Assert.Equal(105, report.protocolID);
            Assert.Equal("id7,rid999 is null", report.getString());
            Assert.Equal("hero_2", player.prefab);
        }
    }

    [Fact]
    public void SplitSumGrowsByBands()
    {
        // The expected sums fit a first value of 5 plus one later value per level in bands of 2
        // levels. Levels 2 and 3 add 1 each (7 at level 3), and levels 4 to 6 add 2 each (13 at
        // level 6). A lone value stays 7 at level 9.
        Assert.Equal(5f, ValueTool.GetSplitSum(1, "5,1,2", 2));
        Assert.Equal(7f, ValueTool.GetSplitSum(3, "5,1,2", 2));
        Assert.Equal(13f, ValueTool.GetSplitSum(6, "5,1,2", 2));
        Assert.Equal(7f, ValueTool.GetSplitSum(9, "7", 2));
    }

    /// <summary>
    /// Binds port 0 so the system picks a free loopback port, then releases it for the caller to
    /// bind.
    /// </summary>
    public static int FreePort()
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
