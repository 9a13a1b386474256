/*
 * Holds the game's iridium, photon and flux amounts and counters of built drills, cells and guns.
 * Start loads the configured starting amounts and zeroes the counters. Every frame the amounts are
 * shown as whole numbers. Other components read and change the amounts through the properties or
 * the Enough and Remove methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceManager : MonoBehaviour
{
    public float numberOfDrills { get; set; }

    public float numberOfCells { get; set; }

    public float numberOfGuns { get; set; }

    public float startIridium;
    public float startPhoton;
    public float startFlux;

    private float _flux;
    private float _iridium;
    private float _photon;

    public float Iridium
    {
        get => _iridium;
        set => _iridium = value;
    }

    public float Photon
    {
        get => _photon;
        set => _photon = value;
    }
    
    public float Flux
    {
        get => _flux;
        set => _flux = value;
    }

    public Text showIridium;
    public Text showPhoton;
    public Text showFlux;

    // Start is called before the first frame update
    void Start()
    {
        _iridium = startIridium;
        _photon = startPhoton;
        _flux = startFlux;

        numberOfDrills = 0;
        numberOfCells = 0;
        numberOfGuns = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // The cast truncates toward zero, so 12.9 shows as "12".
        showIridium.text = ((int) _iridium).ToString();
        showPhoton.text = ((int) _photon).ToString();
        showFlux.text = ((int) _flux).ToString();
    }

    public bool EnoughPhoton(float photon)
    {
        // The check is inclusive: asking for exactly the amount held returns true.
        return photon <= _photon;
    }

    public bool EnoughFlux(float flux)
    {
        return flux <= _flux;
    }

    public bool EnoughIridium(float iridium)
    {
        return iridium <= _iridium;
    }

    public void RemovePhoton(float photon)
    {
        // The amount is subtracted as given; the Enough methods are the separate check.
        _photon -= photon;
    }

    public void RemoveIridium(float iridium)
    {
        _iridium -= iridium;
    }

    public void RemoveFlux(float flux)
    {
        _flux -= flux;
    }
}
