/*
 * Sets a property on an actor from keyframe data sampled at a float read from that actor, instead
 * of from elapsed time. OnBehaviorSet builds a getter delegate for the actor's float property
 * named by SampleSourceName, once. Each ApplyToActor call reads that value, samples the keyframes
 * at it, stores the result in the inherited target value and lets the base node apply it. The
 * texture variant fills its keyframes by resolving a string keyframe asset against the sequence
 * updater's texture library.
 */
using System;
using System.Reflection;
using PrivaLix.Sprite;
using PrivaLix.Animation;
using PrivaLix.Actor;

namespace PrivaLix.Actor
{   
    public class SetPropertyFromKeyframeSamplerNode<T> : SetPropertyNode<T>
    {
        private KeyframeData<T> _keyframes;

        public KeyframeData<T> Keyframes { set { _keyframes = value; } }
        public string SampleSourceName; //the property that directs playback
        public string KeyframeAssetLink; //Stores the string identifier for keyframes of this type
        private Func<float> _propertyGetter; //Cache the getter so we don't need to repeatedly call reflection methods

        public SetPropertyFromKeyframeSamplerNode() : base() { }

        public override void OnBehaviorSet(Actor targetActor)
        {
            base.OnBehaviorSet(targetActor);

            // If the actor has no public property with this name, propertyInfo is null and the
            // next line throws; CreateDelegate also throws unless the getter's return type is
            // float.
            PropertyInfo propertyInfo = targetActor.GetType().GetProperty(SampleSourceName);
            MethodInfo getMethodInfo = propertyInfo.GetGetMethod();
            _propertyGetter = (Func<float>)Delegate.CreateDelegate(typeof(Func<float>), targetActor, getMethodInfo);
        }

        public override void ApplyToActor(Actor targetActor)
        {
            // Needs OnBehaviorSet to have run and Keyframes to be set first. The search starts at
            // keyframe 0 on every call.
            float sampleValue = _propertyGetter();
            _targetValue = _keyframes.GetCurrentValue(0, sampleValue);

            base.ApplyToActor(targetActor);
        }
    }


    public class SetPropertyFromTextureSamplerNode : SetPropertyFromKeyframeSamplerNode<TextureRegion>
    {
        public SetPropertyFromTextureSamplerNode() : base() { }

        public override void InstantiateSequencesFromAssetLinks(Actor owningActor, SequenceUpdater sequenceUpdater, Asset.AssetPackage sourcePackage)
        {
            // Looks up the string keyframe asset named by KeyframeAssetLink and turns it into
            // texture keyframes.
            this.Keyframes = PrivaLix.Animation.TextureSequence.LookupTextures(sequenceUpdater.TextureLibrary, sourcePackage.GetAsset<KeyframeDataString>(KeyframeAssetLink));
        }
    }
}
