/*
 * Unit tests of engine parts built directly, with no running game: scene sets, achievements read
 * from a save, actor updates and named state handlers, keyframe sequences, queued content loads,
 * the spatial index, sprite regions and mounts, deep asset copies, the Pool, and collisions passed
 * from the Box2D world to actors through PhysicsUpdaterBox2D. Small subclasses next to the tests
 * record the calls the engine makes on them.
 */
using System.Collections.Generic;
using System.Threading;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Achievements;
using PrivaLix.Actor;
using PrivaLix.Animation;
using PrivaLix.Asset;
using PrivaLix.Collision;
using PrivaLix.Misc;
using PrivaLix.Scene;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Xunit;

namespace Itano.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Loading and unloading report done at once, so only the manager's own stepping decides
        /// how many updates a change takes; Activations counts the OnActivated calls.
        /// </summary>
        class CountingScene : GameScene
        {
            public int Activations;
            protected override void StartLoading() { }
            protected override bool IsLoadingComplete() { return true; }
            protected override void StartUnloading() { }
            protected override bool IsUnloadingComplete() { return true; }
            protected override void UpdateActivated(float deltaSeconds) { }
            protected override void OnActivated() { Activations++; }
        }

        [Fact]
        public void SceneSetsBringScenesToTheirForegroundAndBackgroundStates()
        {
            GameSceneManager manager = new GameSceneManager();
            CountingScene global = new CountingScene(), title = new CountingScene(), menu = new CountingScene();
            manager.RegisterScene("Global", global);
            manager.RegisterScene("Title", title);
            manager.RegisterScene("Menu", menu);
            // A scene set names, for each scene it keeps, the state that scene should be in. Title
            // keeps Global and Title in front; Menu keeps Global and itself in front, with Title
            // behind.
            manager.DefineSceneState("Title", "Global", GameSceneState.Foreground);
            manager.DefineSceneState("Title", "Title", GameSceneState.Foreground);
            manager.DefineSceneState("Menu", "Global", GameSceneState.Foreground);
            manager.DefineSceneState("Menu", "Title", GameSceneState.Background);
            manager.DefineSceneState("Menu", "Menu", GameSceneState.Foreground);

            manager.SetCurrentSceneSet("Title");
            // Ten updates are taken as enough for every scene to settle.
            for (int i = 0; i < 10; i++) manager.Update(0.016f);
            Assert.Equal(GameSceneState.Activated, global.SceneState);
            Assert.Equal(GameSceneState.Activated, title.SceneState);
            Assert.Equal(GameSceneState.Unloaded, menu.SceneState);

            manager.SetCurrentSceneSet("Menu");
            for (int i = 0; i < 10; i++) manager.Update(0.016f);
            Assert.Equal(GameSceneState.Activated, global.SceneState);
            // Title is behind in the Menu set, so it stays Loaded rather than becoming Activated
            // or Unloaded.
            Assert.Equal(GameSceneState.Loaded, title.SceneState);
            Assert.Equal(GameSceneState.Activated, menu.SceneState);
            // Global is in front in both sets, so switching from Title to Menu must not activate
            // it a second time.
            Assert.Equal(1, global.Activations);
            Assert.Equal("Title", manager.PreviousSceneSetName);

            // A set never defined holds no scene, so every scene is taken down.
            manager.SetCurrentSceneSet("Nowhere");
            for (int i = 0; i < 10; i++) manager.Update(0.016f);
            Assert.Equal(GameSceneState.Unloaded, global.SceneState);
            Assert.Equal(GameSceneState.Unloaded, menu.SceneState);
        }

        class Feats : AchievementManager
        {
            public List<string> Acquired = new List<string>();
            public Feats() { AddBooleanAchievement("OLD", "Old", "", 10); AddBooleanAchievement("NEW", "New", "", 10); }
            protected override void OnAchievementAcquired(AchievementDefinition definition) { Acquired.Add(definition.Label); }
        }

        [Fact]
        public void FeatsMissingFromASaveStartLockedAndCanStillBeUnlocked()
        {
            AchievementProgressData saved = new Feats().WriteProgressData();
            // The save keeps only the OLD entry, as if it had been written before NEW existed, and
            // gives that entry progress 1.
            saved.ProgressEntries.RemoveAll(entry => entry.Label != "OLD");
            saved.ProgressEntries[0].Progress = 1;

            Feats feats = new Feats();
            feats.ReadProgressData(saved);
            Assert.True(feats.IsUnlocked("OLD"));
            Assert.Equal(0, feats.GetProgress("NEW"));
            feats.Unlock("NEW");
            // Reading the save raised no acquisition for OLD; only the later Unlock of NEW did.
            Assert.Equal(new[] { "NEW" }, feats.Acquired);
            Assert.Equal(2, feats.UnlockedCount);
        }

        class Ticker : Actor
        {
            public int Updates;
            public Ticker() : base("Ticker") { UpdateEnabled = true; }
            public override void Update(float deltaSeconds) { Updates++; }
        }

        [Fact]
        public void ActorsDisabledAndEnabledBetweenUpdatesKeepUpdating()
        {
            ActorList list = new ActorList(4);
            Ticker ticker = new Ticker();
            list.AddActor(ticker);
            list.Update(0.1f);
            // Turning updates off and on between two list updates must keep the actor updating, so
            // the second Update counts as well.
            ticker.UpdateEnabled = false;
            ticker.UpdateEnabled = true;
            list.Update(0.1f);
            Assert.Equal(2, ticker.Updates);
        }

        [Fact]
        public void SequencesThatEndLeaveTheUpdater()
        {
            SequenceUpdater updater = new SequenceUpdater(2);
            List<Keyframe<int>> keys = new List<Keyframe<int>> { new Keyframe<int>(0, 0), new Keyframe<int>(1, 10) };
            // Two keyframes, the last at 1; one sequence loops and the other plays once.
            KeyframeSequence<int> looping = updater.CreateSequence(new KeyframeDataInt(keys) { LoopType = SequenceLoopType.Loop });
            KeyframeSequence<int> once = updater.CreateSequence(new KeyframeDataInt(keys));
            looping.Start();
            once.Start();
            // Advancing by 2 runs past the last keyframe. The one-shot sequence stops and leaves
            // the updater, while the looping one stays, which leaves one active.
            updater.Update(2);
            Assert.False(once.IsPlaying);
            Assert.Equal(1, updater.ActiveSequenceCount);
        }

        [Fact]
        public void AMissingAssetFailsItsLoadAndTheQueueGoesOn()
        {
            // No such assets exist under ".", so each load fails.
            ContentLoader loader = new ContentLoader(new ContentManager(new GameServiceContainer(), "."), false);
            List<string> done = new List<string>();
            // A failed load gives the callback a null texture, which the string records as "
            // failed".
            loader.Load<Texture2D>("Missing", (path, texture) => done.Add(path + (texture == null ? " failed" : "")));
            loader.Load<Texture2D>("AlsoMissing", (path, texture) => done.Add(path + (texture == null ? " failed" : "")));
            loader.Update();
            loader.Update();
            // Both callbacks ran, in the order they were queued, so a failed load does not hold up
            // the one behind it.
            Assert.Equal(new[] { "Missing failed", "AlsoMissing failed" }, done);

            // Without a content manager nothing is loading.
            TextureLibrary library = new TextureLibrary(null, new ContentLoader(null, false));
            library.AddTextureRegion("Robot", "Art/Robot");
            Assert.False(library.IsLoadingTextures());
        }

        [Fact]
        public void AStaticItemAcrossACellBorderIsFoundOnce()
        {
            SpatialIndex index = new SpatialIndex(100, 100);
            TextureRegion region = new TextureRegion("Robot", "Robot", new Rectangle(0, 0, 40, 40), null);
            SpriteRenderingData sprite = SpriteRenderingData.Create(SpatialItemType.Static, region, new Vector2(100, 50), 1.0f, 0.5f);
            index.AddItem(sprite);
            List<SpatialItem> found = new List<SpatialItem>();
            // The query spans both sides of x 100, where the sprite sits. Single checks that the
            // sprite comes back once, even if the index files it under more than one cell.
            index.GetItemsInRect(ref found, new Rectangle(0, 0, 200, 100));
            Assert.Single(found);
        }

        [Fact]
        public void SpritesFollowANewRegionsSizeAndStopFollowingWhenUnmounted()
        {
            SpriteRenderingData sprite = SpriteRenderingData.Create(SpatialItemType.Dynamic, new TextureRegion("Big", "Big", new Rectangle(0, 0, 60, 60), null), Vector2.Zero, 1.0f, 0.5f);
            sprite.SetTextureRegion(new TextureRegion("Small", "Small", new Rectangle(0, 0, 30, 20), null));
            // Size follows the new 30 by 20 region, and Origin is half of it, 15 by 10.
            Assert.Equal(new Vector2(30, 20), sprite.Size);
            Assert.Equal(new Vector2(15, 10), sprite.Origin);

            SpriteRenderingData child = SpriteRenderingData.Create(SpatialItemType.Dynamic, new TextureRegion("Small", "Small", new Rectangle(0, 0, 30, 20), null), Vector2.Zero, 1.0f, 0.5f);
            SpriteMount mount = sprite.Mount(child);
            sprite.Unmount(child);
            // Moving the mount after Unmount must leave the child where it was, at zero.
            mount.Position = new Vector2(10, 0);
            Assert.Equal(Vector2.Zero, child.Position);

            // A counter never set up has nothing to release or colour.
            CounterSpriteActor counter = new CounterSpriteActor("Counter");
            counter.ReleaseCounterAssets();
            counter.CounterColor = Color.Red;
            // The red is not kept: a counter never set up still reads White.
            Assert.Equal(Color.White, counter.CounterColor);
        }

        class Node
        {
            public Node Next;
            public Node[] Children;
            public int[,] Grid;
        }

        [Fact]
        public void AssetCopiesKeepCyclesArraysOfOtherAssembliesAndGrids()
        {
            // Node holds a reference to itself, an array of other nodes and a two-dimensional
            // array, the three cases the copy must handle.
            Node node = new Node { Children = new[] { new Node() }, Grid = new int[,] { { 1, 2 }, { 3, 4 } } };
            node.Next = node;
            AssetPackage package = new AssetPackage();
            package.AddAsset("Node", node);

            Node copy = package.GetAssetCopy<Node>("Node");
            Assert.NotSame(node, copy);
            // The copy's Next is the copy itself, so the cycle is rebuilt, not followed forever
            // and not pointed back at the original.
            Assert.Same(copy, copy.Next);
            // Array elements are copied too, not shared with the original.
            Assert.NotSame(node.Children[0], copy.Children[0]);
            Assert.Equal(4, copy.Grid[1, 1]);
        }

        class StateActor : Actor
        {
            public static ActorState WALKING = new ActorState("WALKING");
            public List<string> Calls = new List<string>();
            /// <summary>
            /// CacheActorState registers WALKING with the actor; the handlers below are found by
            /// their names, one protected and one private.
            /// </summary>
            public StateActor() : base("StateActor") { UpdateEnabled = true; CacheActorState(WALKING); }
            protected void EnterState_WALKING() { Calls.Add("enter"); }
            private void Update_WALKING(float deltaSeconds) { Calls.Add("update"); }
        }

        [Fact]
        public void ProtectedAndPrivateStateHandlersRun()
        {
            StateActor actor = new StateActor();
            actor.RequestStateChange(StateActor.WALKING);
            actor.Update(0.1f);
            // Both ran in the one Update after the request, the entry handler first and then the
            // state's update.
            Assert.Equal(new[] { "enter", "update" }, actor.Calls);
        }

        class Item : IPoolItem
        {
            public int Index, Created, Released;
            public void OnCreateByPool() { Created++; }
            public void OnReleaseByPool() { Released++; }
        }

        [Fact]
        public void PoolReusesFreedItemsAndGrowsWhenNoneIsFree()
        {
            Pool<Item> pool = null;
            // pool is assigned before the factory first runs, so the lambda can read it.
            // CreateItem calls the factory before it adds to Items, so Count is the new item's
            // index: Preallocate(2) makes 0 and 1.
            pool = new Pool<Item>(() => new Item { Index = pool.Items.Count });
            pool.Preallocate(2);
            Item first = pool.GetFreeItem();
            Item second = pool.GetFreeItem();
            // GetFreeItem takes from the end of the free list, so first gets index 1 and second
            // index 0; with none left, the third call makes index 2.
            Item grown = pool.GetFreeItem();
            Assert.NotSame(first, second);
            Assert.Equal(2, grown.Index);

            // An item flagged free twice is still handed out once.
            pool.FlagFreeItem(second);
            // FlagFreeItem skips an item that is already in the free list, so second is in it only
            // once.
            pool.FlagFreeItem(second);
            Assert.Same(second, pool.GetFreeItem());
            // The free list is empty again, so a new item with index 3 is made.
            Assert.Equal(3, pool.GetFreeItem().Index);

            // Copied first, because Clear empties Items.
            List<Item> items = new List<Item>(pool.Items);
            pool.Clear();
            Assert.Empty(pool.Items);
            // Each of the four items was created once and released once, by Clear.
            Assert.All(items, item => { Assert.Equal(1, item.Created); Assert.Equal(1, item.Released); });
        }

        class HitActor : Actor
        {
            public List<Vector2> Normals = new List<Vector2>();
            public List<Actor> Colliders = new List<Actor>();
            public HitActor(string name) : base(name) { }
            public override void OnCollision(Actor collider, Vector2 collisionNormal) { Colliders.Add(collider); Normals.Add(collisionNormal); }
        }

        /// <summary>
        /// Makes a 60 by 60 sprite at the position and a dynamic circle or box body for it. It then
        /// sets the fixture's group index and links a HitActor to the body, so contacts reach the
        /// actor.
        /// </summary>
        static HitActor AddBody(PhysicsUpdaterBox2D updater, Vector2 position, bool circle, short groupIndex)
        {
            TextureRegion region = new TextureRegion("Robot", "Robot", new Rectangle(0, 0, 60, 60), null);
            SpriteRenderingData sprite = SpriteRenderingData.Create(SpatialItemType.Dynamic, region, position, 1.0f, 0.5f);
            Fixture fixture = circle
                ? updater.CreateCircularBodyFromSprite(sprite, Vector2.Zero, Vector2.One, BodyType.Dynamic)
                : updater.CreateBodyFromSprite(sprite, Vector2.Zero, Vector2.One, BodyType.Dynamic);
            Filter filter;
            fixture.GetFilterData(out filter);
            filter.groupIndex = groupIndex;
            fixture.SetFilterData(ref filter);

            HitActor actor = new HitActor("Hit");
            // The world's Step moves no body, so the body's place depends on the actor's position
            // reaching it through the link; moving right later relies on this.
            actor.Position = position;
            PhysicsLinkActorToBox2D link = new PhysicsLinkActorToBox2D(fixture.GetBody());
            link.SetLinkedActor(actor);
            updater.RegisterPhysicsLink(link);
            return actor;
        }

        static void Step(PhysicsUpdaterBox2D updater, int frames)
        {
            // Each Update is one step of 1/60 s; the world's Step ignores the time and only looks
            // for contacts.
            for (int i = 0; i < frames; i++) updater.Update(1.0f / 60.0f);
        }

        [Fact]
        public void OverlappingBodiesReachTheirActorsOnCollision()
        {
            PhysicsUpdaterBox2D updater = new PhysicsUpdaterBox2D(new World(Vector2.Zero, true));
            // A circle at 0, a box at 50 and a circle at 500; the first two are close enough to
            // overlap and the third is not.
            HitActor left = AddBody(updater, new Vector2(0, 0), true, 0);
            HitActor right = AddBody(updater, new Vector2(50, 0), false, 0);
            HitActor far = AddBody(updater, new Vector2(500, 0), true, 0);
            Step(updater, 3);

            Assert.Contains(right, left.Colliders);
            Assert.Contains(left, right.Colliders);
            Assert.Empty(far.Colliders);
            // World X points the same way in physics; the normal points from the collidee to the collider.
            Assert.True(left.Normals[0].X > 0.99f);
            Assert.True(right.Normals[0].X < -0.99f);

            // Moved apart, they stop colliding.
            right.Position = new Vector2(300, 0);
            Step(updater, 2);
            // The contact has ended within these two steps, so the count taken now must not grow
            // over the next two.
            int hits = left.Colliders.Count;
            Step(updater, 2);
            Assert.Equal(hits, left.Colliders.Count);
        }

        [Fact]
        public void BodiesSharingANegativeGroupNeverCollide()
        {
            PhysicsUpdaterBox2D updater = new PhysicsUpdaterBox2D(new World(Vector2.Zero, true));
            HitActor first = AddBody(updater, new Vector2(0, 0), true, -1);
            // Both fixtures share group -1, and a shared negative group makes ShouldCollide false
            // whatever the masks and categories are.
            HitActor second = AddBody(updater, new Vector2(10, 0), true, -1);
            Step(updater, 3);
            Assert.Empty(first.Colliders);
            Assert.Empty(second.Colliders);
        }
    }
}
