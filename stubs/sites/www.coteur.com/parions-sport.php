<html><body>
<div id="matchs">
<span class="heure">21:00</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_football.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="Ligue 1"><a class="renc">Lyon - Nice</a></span></div>
<span class="ligne">20/12/2030</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">2.10</a></span>
<span class="cn">3.30</span>
<span class="c2">3.60</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16x1.gif.pagespeed.ic.h98fKebbXq.png"/></span>
</div>
<span class="sport">football</span><span class="fdj">8123</span>
<span class="heure">21:00</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_football.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="Ligue 1"><a class="renc">Lille - Saint-Etienne</a></span></div>
<span class="ligne">20/12/2030</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">2.40</a></span>
<span class="cn">3.10</span>
<span class="c2">3.00</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16xn.gif.pagespeed.ic.5v3HnS7yBH.png"/></span>
</div>
<span class="sport">football</span><span class="fdj">8124</span>
<span class="heure">14:00</span><div class="match"><img src="http://www.coteur.com/images/sport/xicone_tennis.png.pagespeed.ic.sOVrTPaqNt.png"/><span title="ATP Paris"><a class="renc">Nadal - Federer</a></span></div>
<span class="ligne">22/12/2030</span>
<div class="cotes">
<span class="c1"> <a title="Cliquez pour plus de détails">1.60</a></span>
<span class="cn">-</span>
<span class="c2">2.30</span>
<span class="prono"> <img src="http://www.coteur.com/images/parions-sport/20x16x2.gif.pagespeed.ic.40I67q8sFg.png"/></span>
</div>
<span class="sport">tennis</span><span class="fdj">8125</span>
</div>
</body></html>
