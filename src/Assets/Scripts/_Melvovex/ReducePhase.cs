// Fases del minijuego de pesca: Prev -> Wait <-> Bitten -> Reel -> (Failed | Relic -> RelicReel) -> Prev.
public enum ReducePhase {
    Prev,
    Wait,
    Bitten,
    Reel,
    Failed,
    Relic,
    RelicReel
}
