/*
 * Drives a world-space health bar above a car: fill amounts for health and barrier, an ally or
 * enemy tint, a score badge, segmented health panes and a distance label refreshed about once a
 * second. Damage numbers come from a static pool shared by every HealthBar instance. ShowHit takes
 * an inactive pooled object and starts DropNumber, which flies it along an arc, fades it and
 * deactivates it so it can be reused. OnDisable hides any numbers still in flight so they return
 * to the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using DraviBex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DesertWars
{
    public class HealthBar : MonoBehaviour
    {
        [SerializeField] private UnityEngine.GameObject _floatingCombatTextPrefab;
        [SerializeField] private UnityEngine.GameObject _scoreCounter;
        [SerializeField] private TextMeshProUGUI _scores;
        [SerializeField] private Image _health;
        [SerializeField] private Image _barrier;
        [SerializeField] private Color _enemyColor = Color.red;
        [SerializeField] private Color _allyColor = Color.green;
        [SerializeField] private TextMeshProUGUI _distanceLabel;
        [SerializeField] private HorizontalLayoutGroup _barsLayout;
        [SerializeField] private UnityEngine.GameObject[] _bars;

        private StringBuilder _stringBuilder = new StringBuilder(128, 128);

        private float _tweenSpeed = 0.3f;
        private AlignToWorldObject _align;
        private Sequence _sequence;
        private List<GameObject> activeNumbers = new List<UnityEngine.GameObject>();
        /// <summary>
        /// Static, so every bar draws from and grows the same pool; entries stay parented to the
        /// bar's parent.
        /// </summary>
        private static List<GameObject> numbersPool = new List<GameObject>();
        public string ownerName;
        public CarScript owner;

        /// <summary>
        /// Starts at -1 so the first positive score always writes the text.
        /// </summary>
        private int _scoresAmount = -1;
        private int healthPerBar = 50;

        private void Awake()
        {
            _scoreCounter.SetActive(false);
            _floatingCombatTextPrefab.GetComponent<CanvasGroup>().alpha = 0f;
            _align = GetComponent<AlignToWorldObject>();
            _distanceLabel.SetText(ownerName);

            // Drops entries whose objects were destroyed with an earlier bar's parent, then adds
            // five more whenever fewer than five are left.
            numbersPool.RemoveAll(g => g == null);
            if (numbersPool.Count < 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    UnityEngine.GameObject textGo = Instantiate(_floatingCombatTextPrefab, transform.parent, false);
                    numbersPool.Add(textGo);
                    textGo.SetActive(false);
                }
            }
        }

        private void OnEnable()
        {
            StartCoroutine(EverySecondUpdate());
        }

        IEnumerator EverySecondUpdate()
        {
            while (true)
            {
                if (_align != null && _align.Target && CarScript.Player)
                {
                    _stringBuilder.Length = 0;
                    int distance = (int)(_align.Target.position - CarScript.Player.transform.position).magnitude;
                    // Integer division rounds down to a multiple of ten, e.g. 137 becomes 130.
                    distance = distance / 10 * 10;
                    _stringBuilder.ConcatFormat("{0}m", distance);
                    _distanceLabel.SetText(_stringBuilder);
                }

                yield return new WaitForSeconds(Random.Range(0.8f, 1.2f)); //Random numbers just in case
            }
        }

        public int Score
        {
            set
            {
                // Zero or negative scores hide the badge; the text is rebuilt only when a positive
                // value changes.
                _scoreCounter.SetActive(value > 0);

                if (value > 0 && value != _scoresAmount)
                {
                    _scoresAmount = value;
                    _scores.text = value.ToStringFast();
                }
            }
        }

        public float Health
        {
            set
            {
                if (_health == null) { return; }
                // Expects a fraction of full health, so callers pass current over max, not raw
                // points.
                _health.fillAmount = Mathf.Clamp01(value);
            }
        }

        public float Barrier
        {
            set
            {
                if (_barrier == null) { return; }
                _barrier.fillAmount = Mathf.Clamp01(value);
            }
        }

        public bool IsAlly
        {
            set
            {
                if (_health == null) { return; }
                _health.color = value == false ? _enemyColor : _allyColor;
            }
        }

        /// <summary>
        /// Call this funksia when health points amount is chenging
        /// It disables or enables health panes depends on new amount of health
        /// </summary>
        /// <param name="health"></param>
        public void SetMaxHealth(int health)
        {
            // Example with 50 per bar: health 120 gives remainder 20 and 3 bars; missingShare is 1
            // - 20/50 = 0.6, so spacing is width / 3 * 0.6. Health 100 gives 2 bars and zero
            // spacing; health 0 hides every pane.
            int remainder = health % healthPerBar;
            int barsAmount = 0;

            if (remainder == 0) //Full panes, no special math needed
            {
                barsAmount = health / healthPerBar;
                _barsLayout.spacing = 0;
            }
            else
            {
                barsAmount = health / healthPerBar + 1; //jus in case
                Rect parentRect = (_barsLayout.transform as RectTransform).rect;
                float missingShare = 1.0f - remainder * 1.0f / healthPerBar;
                _barsLayout.spacing = (parentRect.width / barsAmount) * missingShare;
            }

            for (int i = 0; i < _bars.Length; i++) //as everything is random, it is possible, that count of panels compare with health isn't synced
            {
                // Panes beyond barsAmount are hidden, and a barsAmount larger than _bars.Length is
                // capped by the array length.
                _bars[i].SetActive(i < barsAmount);
            }
        }

        public void ShowHit(string damage)
        {
            if (_floatingCombatTextPrefab == null)
            {
                return;
            }

            UnityEngine.GameObject textGo = null;
            for (int i = 0; i < numbersPool.Count; i++)
            {
                UnityEngine.GameObject numberGo = numbersPool[i];
                // The first inactive object is free, because DropNumber deactivates a number when
                // its flight ends.
                if (!numberGo.activeInHierarchy)
                {
                    textGo = numberGo;
                    break;
                }
            }

            // When every pooled number is visible, a fresh one is made beside the pooled ones and
            // added to the pool.
            if (textGo == null) //Pool is empty, allocate new object
            {
                textGo = Instantiate(_floatingCombatTextPrefab,
                    transform.parent,
                    false);
                numbersPool.Add(textGo);
            }

            textGo.SetActive(true);
            // Each flight starts from the hidden prefab's position, so earlier movement doesn't
            // carry over.
            textGo.transform.position = _floatingCombatTextPrefab.transform.position;
            textGo.GetComponent<CanvasGroup>().alpha = 1f;

            TextMeshProUGUI combatText = textGo.GetComponentInChildren<TextMeshProUGUI>();
            // Resets alpha to full, which undoes the fade that DropNumber left on a reused number.
            combatText.color = new Color32(255, 64, 30, 255);
            combatText.SetText(damage);
            
            StartCoroutine(DropNumber(textGo));
        }

        IEnumerator DropNumber(UnityEngine.GameObject textGo)
        {
            activeNumbers.Add(textGo);
            // The int overload of Random.Range excludes its maximum, so vx is -100 to 99 and vy is
            // 150 to 249.
            float vx = Random.Range(-100, 100);
            float vy = Random.Range(150, 250);
            TextMeshProUGUI combatText = textGo.GetComponentInChildren<TextMeshProUGUI>();

            Vector3 velocity = new Vector3(vx, vy, 0);
            float timeLeft = 1.5f;
            while (timeLeft > 0)
            {
                textGo.transform.localPosition += velocity * Time.deltaTime;
                // A constant downward pull of 400 per second squared bends the upward throw into
                // an arc.
                velocity.y -= 400 * Time.deltaTime;

                Color c = combatText.color;
                if (timeLeft < 0.5f)
                {
                    // Alpha starts to fall in the last half second at a rate of 1 per 0.5 s, so a
                    // full-alpha number reaches zero as the time runs out.
                    c.a = Mathf.MoveTowards(c.a, 0, Time.deltaTime / 0.5f);
                    combatText.color = c;
                }

                timeLeft -= Time.deltaTime;
                yield return null;
            }

            activeNumbers.Remove(textGo);
            textGo.transform.SetParent(transform.parent, false);
            // Deactivating the number marks it as free for ShowHit to take from the pool.
            textGo.SetActive(false);
        }

        float DurationToValue(float target)
        {
            var floatingCombatTextGroup = _floatingCombatTextPrefab.GetComponent<CanvasGroup>();
            // Duration grows with the distance from the prefab's current alpha to the target, e.g.
            // alpha 0 to target 1 gives 0.3 s.
            return Mathf.Abs(floatingCombatTextGroup.alpha - target) * _tweenSpeed;
        }

        void OnDisable()
        {
            // Deactivating the object stops its DropNumber coroutines, which would otherwise leave
            // their numbers visible and taken in the shared pool.
            MoveNumbersToPool();
        }

        public void MoveNumbersToPool()
        {
            foreach (var number in activeNumbers)
            {
                number.SetActive(false);
            }

            // Only this bar's numbers are cleared; numbers shown by other bars keep flying.
            activeNumbers.Clear();
        }
    }
}
