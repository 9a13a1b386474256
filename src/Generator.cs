/*
 * Runs a placeable generator through three states: allowed, denied and built. It updates its
 * animator every frame and swaps its sprite when the state changes. While built, an iridium or
 * photon generator adds its current stage's rate per second to the ResourceManager. Activation and
 * destruction keep the manager's drill and cell counts in step, and destroying a flux generator
 * grants one flux. Expansion spends the next stage's costs from the manager and raises the stage,
 * which both the production rate and the cost lookups index.
 */
using System;
using UnityEngine;

public class Generator : MonoBehaviour
{
    public ResourceManager resourceManager;
    public Type GeneratorType;
    public Animator animator;
    public GeneratorState generatorState;
    
    public Sprite builtIridiumGenerator;
    public Sprite allowIridiumGenerator;
    public Sprite denyIridiumGenerator;
    
    public Sprite builtPhotonGenerator;
    public Sprite allowPhotonGenerator;
    public Sprite denyPhotonGenerator;

    /// <summary>
    /// Index 0 holds the initial build cost; expansions charge from index 1 upward.
    /// </summary>
    public float[] expansionIridiumCosts = new[] {10f, 30f, 60f, 15f};
    public float[] expansionPhotonCosts = new[] {10f, 30f, 60f, 15f};
    public float[] photonGeneratorValues = new[] {1f,2f,5f,10f};
    public float[] iridiumGeneratorValues = new[] {1f,2f,5f,10f};

    private bool _generatorActive;
    /// <summary>
    /// Zero-based, while ExpansionStage reports it one-based.
    /// </summary>
    private int _expansionStage;
    
    private SpriteRenderer _spriteRenderer;
    private GeneratorState _lastGeneratorState;

    public int ExpansionStage
    {
        // Example: internal stage 0 reports as 1.
        get => _expansionStage + 1;
    }

    public int MaximumExpansionStage
    {
        // This also bounds the production arrays, whose highest used index is Length - 1.
        get => expansionIridiumCosts.Length;
    }

    public float InitialIridiumCosts
    {
        get => expansionIridiumCosts[0];
    }

    public float InitialPhotonCosts
    {
        get => expansionPhotonCosts[0];
    }

    public enum GeneratorState
    {
        ALLOW_BUILT,
        DENY_BUILT,
        BUILT
    }

    public enum Type
    {
        IridiumGenerator,
        PhotonGenerator,
        FluxGenerator
    }
    // Start is called before the first frame update
    void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        SetSprite();
        _lastGeneratorState = generatorState;
    }

    private void OnDestroy()
    {
        // Counts are only decremented for generators that were activated, matching the increments
        // in ActivateGenerator.
        if (resourceManager != null && _generatorActive)
        {
            if (GeneratorType == Type.IridiumGenerator)
            {
                resourceManager.numberOfDrills--;
            } else if (GeneratorType == Type.PhotonGenerator)
            {
                resourceManager.numberOfCells--;
            }
        }

        // This does not depend on activation; a flux generator with a manager always adds 1 flux
        // when destroyed.
        if (resourceManager != null && GeneratorType == Type.FluxGenerator)
        {
            resourceManager.Flux += 1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The animator state is written every frame. The sprite changes only on a state
        // transition, which the Update* helpers detect through _lastGeneratorState.
        switch (generatorState)
        {
            case GeneratorState.BUILT:
                if(GeneratorType != Type.FluxGenerator)
                animator.SetInteger("state",0);
                UpdateGeneratorBuilt();
                break;
            case GeneratorState.ALLOW_BUILT:
                if(GeneratorType != Type.FluxGenerator)
                animator.SetInteger("state",1);
                UpdateGeneratorAllow();
                break;
            case GeneratorState.DENY_BUILT:
                if(GeneratorType != Type.FluxGenerator)
                animator.SetInteger("state",2);
                UpdateGeneratorDeny();
                break;
        }
        
    }

    public void ActivateGenerator()
    {
        if (resourceManager != null)
        {
            // Activation restarts at the first stage. Each call increments the counter again, so
            // two calls count twice.
            _expansionStage = 0;
            if (GeneratorType == Type.IridiumGenerator)
            {
                resourceManager.numberOfDrills++;
            }
            else if (GeneratorType == Type.PhotonGenerator)
            {
                resourceManager.numberOfCells++;
            }

            _generatorActive = true;
        }
    }

    public void Expansion()
    {
        // Costs go through the Iridium and Photon properties directly, after CanExpansion has
        // checked that both amounts are covered.
        if (CanExpansion()
            && GeneratorType != Type.FluxGenerator)// flux generator cannot be expanded
        {
            resourceManager.Iridium -= NextExpansionIridiumCosts();
            resourceManager.Photon -= NextExpansionPhotonCosts();      
            _expansionStage += 1;
        }
    }

    public bool CanExpansion()
    {
        // A next cost of 0 means no further stage. A stage whose listed cost is 0 therefore also
        // blocks expansion.
        return NextExpansionIridiumCosts() != 0 
               && NextExpansionPhotonCosts() != 0
               && GeneratorType != Type.FluxGenerator
               && resourceManager.EnoughIridium(NextExpansionIridiumCosts())
               && resourceManager.EnoughPhoton(NextExpansionPhotonCosts());
    }

    public float NextExpansionIridiumCosts()
    {
        // Example with 4 costs: stage 0 gives index 1 (30), stage 2 gives index 3 (15), and stage
        // 3 gives 0, so expansion stops there.
        if (expansionIridiumCosts.Length > (_expansionStage + 1))
        {
            return expansionIridiumCosts[(_expansionStage + 1)];
        }
        return 0;
    }
    
    public float NextExpansionPhotonCosts()
    {
        
        if (expansionPhotonCosts.Length > (_expansionStage + 1))
        {
            return expansionPhotonCosts[(_expansionStage + 1)];
        }
        return 0;
    }

    private void UpdateGeneratorBuilt()
    {

        if (_lastGeneratorState != generatorState)
        {
            SetSprite();
            _lastGeneratorState = generatorState;
        }
        
        if (resourceManager != null)
        {
            if (GeneratorType == Type.IridiumGenerator)
            {
                // The rate is per second. Stage 1 yields 2 iridium per second, about 0.033 per
                // frame at 60 fps. Production depends on the state and the manager, not on
                // ActivateGenerator.
                resourceManager.Iridium += iridiumGeneratorValues[_expansionStage] * Time.deltaTime;
            } else if (GeneratorType == Type.PhotonGenerator)
            {
                resourceManager.Photon += photonGeneratorValues[_expansionStage] * Time.deltaTime;
            }
        }
    }

    private void UpdateGeneratorAllow()
    {
        if (_lastGeneratorState != generatorState)
        {
            SetSprite();
            _lastGeneratorState = generatorState;
        }
    }
    
    private void UpdateGeneratorDeny()
    {
        if (_lastGeneratorState != generatorState)
        {
            SetSprite();
            _lastGeneratorState = generatorState;
        }
    }

    private void SetSprite()
    {
        // Flux generators match neither branch, so their sprite is never changed here.
        if (GeneratorType == Type.IridiumGenerator)
        {
            switch (generatorState)
            {
                case GeneratorState.BUILT:
                    _spriteRenderer.sprite = builtIridiumGenerator;
                    break;
                case GeneratorState.ALLOW_BUILT:
                    _spriteRenderer.sprite = allowIridiumGenerator;
                    break;
                case GeneratorState.DENY_BUILT:
                    _spriteRenderer.sprite = denyIridiumGenerator;
                    break;
            }
        } else if (GeneratorType == Type.PhotonGenerator)
        {
            switch (generatorState)
            {
                case GeneratorState.BUILT:
                    _spriteRenderer.sprite = builtPhotonGenerator;
                    break;
                case GeneratorState.ALLOW_BUILT:
                    _spriteRenderer.sprite = allowPhotonGenerator;
                    break;
                case GeneratorState.DENY_BUILT:
                    _spriteRenderer.sprite = denyPhotonGenerator;
                    break;
            }
        }
    }
}
