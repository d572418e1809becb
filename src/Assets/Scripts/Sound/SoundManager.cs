using System.Collections.Generic;
using UnityEngine;
using Melvator.UnityUtils;

namespace Melvator.Sound
{
    /// <summary>
    /// Plays the background music and the sound effects (clips under Sound/ named by file). One source plays the
    /// BGM: the default farm BGM, another one, or temporary BGMs stacked over it (events, story, gacha) until they
    /// are stopped. Effects play on a ring of sources, or on pooled sources for the sounds repeated while dragging.
    /// Each channel follows its option (GameSettings.Bgm / SoundEffect).
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        private const string ClipPathFormat = "Sound/{0}";
        private const float VeryLowBGMVolume = 0.1f;

        private static SoundManager instance;

        public string DefaultBGM = "bgm_f001_farm.ogg";
        public int EffectSourceCount = 8;
        public int PoolSourceCount = 3;
        public List<string> PoolSoundNames = new List<string> { "se054_hervest_vegetable.ogg", "se075_object_moving.ogg" };

        private AudioSource bgmSource;
        private readonly List<AudioSource> effectSources = new List<AudioSource>();
        private readonly Dictionary<string, List<AudioSource>> soundPool = new Dictionary<string, List<AudioSource>>();
        private readonly Stack<string> originalBGMs = new Stack<string>();
        private int nextEffectSource;

        private string currentBGM;
        private bool isTemporaryBGM;
        private bool bgmOn = true;
        private bool effectOn = true;
        private float bgmVolume = 1f;
        private AudioSource duckingSource;

        public static SoundManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<SoundManager>();
                    if (instance == null)
                    {
                        instance = new GameObject("SoundManager").AddComponent<SoundManager>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The default farm BGM is the one playing (no temporary BGM over it).
        /// </summary>
        public bool IsDefaultBGM
        {
            get { return !this.isTemporaryBGM && this.currentBGM == this.DefaultBGM; }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            this.bgmSource = gameObject.AddComponent<AudioSource>();
            for (int i = 0; i < this.EffectSourceCount; ++i)
            {
                this.effectSources.Add(gameObject.AddComponent<AudioSource>());
            }

            this.bgmOn = GameSettings.Bgm;
            this.effectOn = GameSettings.SoundEffect;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        void Update()
        {
            // The BGM comes back to its volume once the sound that lowered it has ended.
            if (this.duckingSource != null && !this.duckingSource.isPlaying)
            {
                this.duckingSource = null;
                this.bgmVolume = 1f;
                this.bgmSource.volume = this.bgmVolume;
            }
        }

        /// <summary>
        /// Makes the pooled sources of the sounds repeated quickly (harvesting, moving objects).
        /// </summary>
        public void InitSoundPoolList()
        {
            foreach (string name in this.PoolSoundNames)
            {
                if (this.soundPool.ContainsKey(name))
                {
                    continue;
                }

                AudioClip clip = LoadClip(name);
                if (clip == null)
                {
                    continue;
                }

                List<AudioSource> sources = new List<AudioSource>();
                for (int i = 0; i < this.PoolSourceCount; ++i)
                {
                    AudioSource source = gameObject.AddComponent<AudioSource>();
                    source.clip = clip;
                    sources.Add(source);
                }
                this.soundPool[name] = sources;
            }
        }

        /// <summary>
        /// Plays the sound on a free pooled source; null when the sound has no pool or every source is busy.
        /// </summary>
        public AudioSource PlaySoundByPool(string name)
        {
            List<AudioSource> sources;
            if (!this.effectOn || !this.soundPool.TryGetValue(name, out sources))
            {
                return null;
            }

            foreach (AudioSource source in sources)
            {
                if (!source.isPlaying)
                {
                    source.Play();
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Plays the clip: a BGM replaces the one playing, an effect plays on the next effect source (on the
        /// object if one is given). stopPrevious stops the other sounds of the channel first; skipIfPlaying does
        /// not start the clip again while it is playing.
        /// </summary>
        public AudioSource PlaySound(string name, SoundType type = SoundType.E_EFFECT_TYPE, GameObject target = null, float volume = 1f, bool loop = false, bool stopPrevious = false, bool skipIfPlaying = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (type == SoundType.E_BGM_TYPE)
            {
                if (skipIfPlaying && this.currentBGM == name && this.bgmSource.isPlaying)
                {
                    return this.bgmSource;
                }
                return PlayBGM(name);
            }

            if (!this.effectOn)
            {
                return null;
            }

            if (skipIfPlaying)
            {
                foreach (AudioSource playing in this.effectSources)
                {
                    if (playing.isPlaying && playing.clip != null && playing.clip.name == name)
                    {
                        return playing;
                    }
                }
            }

            if (stopPrevious)
            {
                foreach (AudioSource playing in this.effectSources)
                {
                    playing.Stop();
                }
            }

            AudioClip clip = LoadClip(name);
            if (clip == null)
            {
                return null;
            }

            AudioSource source;
            if (target != null)
            {
                // A sound of the object plays from the object.
                source = target.GetComponent<AudioSource>() ?? target.AddComponent<AudioSource>();
            }
            else
            {
                source = this.effectSources[this.nextEffectSource];
                this.nextEffectSource = (this.nextEffectSource + 1) % this.effectSources.Count;
            }
            source.Stop();
            source.clip = clip;
            source.volume = volume;
            source.loop = loop;
            source.Play();
            return source;
        }

        /// <summary>
        /// Plays an effect (a jingle) with the BGM very low until it ends.
        /// </summary>
        public void PlayEffectSoundWithSettingBGMVolumeVeryLow(string name)
        {
            AudioSource source = PlaySound(name, SoundType.E_EFFECT_TYPE);
            if (source != null)
            {
                this.duckingSource = source;
                this.bgmVolume = VeryLowBGMVolume;
                this.bgmSource.volume = this.bgmVolume;
            }
        }

        /// <summary>
        /// Plays the default farm BGM, dropping any temporary BGM.
        /// </summary>
        public void PlayDefaultBGM()
        {
            this.originalBGMs.Clear();
            this.isTemporaryBGM = false;
            PlayBGM(this.DefaultBGM);
        }

        /// <summary>
        /// Plays the BGM unless it is already the one playing.
        /// </summary>
        public void PlayBGMOnce(string name, bool loop)
        {
            if (this.currentBGM == name && this.bgmSource.isPlaying)
            {
                return;
            }

            PlayBGM(name);
            this.bgmSource.loop = loop;
        }

        /// <summary>
        /// Plays a temporary BGM over the current one, which StopTemporaryBGMAndContinueOriginal brings back. With
        /// stack, it goes over a temporary BGM already playing (which comes back first); else it takes its place.
        /// </summary>
        public void ChangeTemporaryBGM(string name, bool loop, bool stack = false)
        {
            if (!this.isTemporaryBGM || stack)
            {
                this.originalBGMs.Push(this.currentBGM);
            }

            this.isTemporaryBGM = true;
            PlayBGM(name);
            this.bgmSource.loop = loop;
        }

        /// <summary>
        /// Stops the temporary BGM and plays the one it was played over.
        /// </summary>
        public void StopTemporaryBGMAndContinueOriginal()
        {
            if (this.originalBGMs.Count == 0)
            {
                return;
            }

            string original = this.originalBGMs.Pop();
            this.isTemporaryBGM = this.originalBGMs.Count > 0;
            if (string.IsNullOrEmpty(original))
            {
                this.bgmSource.Stop();
                this.currentBGM = null;
                return;
            }

            PlayBGM(original);
        }

        /// <summary>
        /// Switches a channel on or off (the options); the BGM starts again when switched on.
        /// </summary>
        public void OnOffSoundByType(SoundType type, bool on)
        {
            if (type == SoundType.E_BGM_TYPE)
            {
                this.bgmOn = on;
                if (!on)
                {
                    this.bgmSource.Stop();
                }
                else if (!string.IsNullOrEmpty(this.currentBGM))
                {
                    PlayBGM(this.currentBGM);
                }
                return;
            }

            this.effectOn = on;
            if (!on)
            {
                foreach (AudioSource source in this.effectSources)
                {
                    source.Stop();
                }
                foreach (List<AudioSource> sources in this.soundPool.Values)
                {
                    foreach (AudioSource source in sources)
                    {
                        source.Stop();
                    }
                }
            }
        }

        private AudioSource PlayBGM(string name)
        {
            this.currentBGM = name;
            this.bgmSource.Stop();
            if (!this.bgmOn)
            {
                return null;
            }

            AudioClip clip = LoadClip(name);
            if (clip == null)
            {
                return null;
            }

            this.bgmSource.clip = clip;
            this.bgmSource.loop = true;
            this.bgmSource.Play();
            return this.bgmSource;
        }

        private static AudioClip LoadClip(string name)
        {
            return Assets.Load<AudioClip>(string.Format(ClipPathFormat, name));
        }
    }
}
