/*
 * Groups the GPS manager, coordinate service, defibrillator repository and the MAUI IMap launcher
 * for opening map locations into one object. It sets them once in the constructor and exposes them
 * read-only, without checking them for null.
 */
using Priralin.Core.Repositories;
using Priralin.Core.Services;
using Priralin.Gps;
using Microsoft.Maui.ApplicationModel;

namespace Priralin.Core.Models;

public class MapsConfiguration
{
    public MapsConfiguration(
        IGpsManager gpsManager,
        CoordinateService coordinateService,
        IDefibrillatorRepository defibrillatorRepository,
        IMap map)
    {
        GpsManager = gpsManager;
        CoordinateService = coordinateService;
        DefibrillatorRepository = defibrillatorRepository;
        Map = map;
    }
    public IGpsManager GpsManager { get; }

    public CoordinateService CoordinateService { get; }

    public IDefibrillatorRepository DefibrillatorRepository { get; }

    public IMap Map { get; }
}
